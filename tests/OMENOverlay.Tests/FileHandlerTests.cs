/*
 * Checks that configs written by FileHandler come back equal from ReadConfigFile, and that a
 * missing or cut-off config file reads as an empty list. xUnit builds a new instance for each
 * test. The constructor therefore gives every test its own random temporary data folder, and
 * Dispose deletes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using OMENOverlay.Utilities;
using Xunit;

namespace OMENOverlay.Tests
{
    /// <summary>
    /// The config file round trip. Local application data is pointed at a temporary folder
    /// (Mono follows XDG_DATA_HOME), so the user's own config is never touched.
    /// </summary>
    public class FileHandlerTests : IDisposable
    {
        private readonly string _dataHome = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly FileHandler _fh = new FileHandler();

        public FileHandlerTests()
        {
            // Points local application data at the temporary folder before the test body runs.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
        }

        public void Dispose()
        {
            Directory.Delete(_dataHome, true);
        }

        [Fact]
        public async Task SaveConfigFile_sync_WritesTheConfigThatReadConfigFileReturns()
        {
            var config = new FileHandler.Config
            {
                Hotkey = 3, AutoHideEnabled = false, AutoHideTime = 10, BackgroundTransparency = 40, TextTransparency = 60,
                TextColorIndex = -1, TextColor_R = 1, TextColor_G = 2, TextColor_B = 3
            };

            _fh.SaveConfigFile_sync(config);

            // With strict: true, a property missing on either side fails the check; the one saved
            // config must read back as a one-element list.
            Assert.Equivalent(new[] { config }, await _fh.ReadConfigFile(), strict: true);
            // Confirms the config landed under the temporary folder and not in the user's real
            // data.
            Assert.StartsWith(_dataHome, FileHandler.ConfigFolder);
        }

        [Fact]
        public async Task SaveConfigFile_WritesTheListThatReadConfigFileReturns()
        {
            // One default config and one with changed values, so that both defaults and set fields
            // must survive the round trip.
            var configs = new List<FileHandler.Config>
            {
                new FileHandler.Config(),
                new FileHandler.Config { Hotkey = 4, AutoHideTime = 10, TextColorIndex = 2, TextColor_R = 255, TextColor_G = 159, TextColor_B = 10 }
            };

            await _fh.SaveConfigFile(configs);

            Assert.Equivalent(configs, await _fh.ReadConfigFile(), strict: true);
        }

        [Fact]
        public async Task ReadConfigFile_GivesAnEmptyListWhenTheFileIsMissingOrBroken()
        {
            // Nothing has been saved yet, so no config file exists at this point.
            Assert.Empty(await _fh.ReadConfigFile());

            _fh.SaveConfigFile_sync(new FileHandler.Config());
            // Single also asserts that the save wrote exactly one file, which is then overwritten
            // with JSON that stops mid-value.
            File.WriteAllText(Directory.GetFiles(FileHandler.ConfigFolder).Single(), "[{ \"Hotkey\": ");

            Assert.Empty(await _fh.ReadConfigFile());
        }
    }
}
