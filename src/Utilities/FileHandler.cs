using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace OMENOverlay.Utilities
{
    /// <summary>
    /// Reads and writes the overlay's config file, a JSON list of Config entries, in the shared
    /// overlay folder under local application data.
    /// </summary>
    public class FileHandler
    {
        /// <summary>
        /// The overlay settings. A new Config holds the defaults that the settings panel writes
        /// when no file can be read.
        /// </summary>
        public class Config
        {
            public int Hotkey { get; set; } = 0;
            public bool AutoHideEnabled { get; set; } = true;
            public int AutoHideTime { get; set; } = 5;
            public int BackgroundTransparency { get; set; } = 100;
            public int TextTransparency { get; set; } = 100;
            public int TextColorIndex { get; set; } = 0;
            public int TextColor_R { get; set; } = 238;
            public int TextColor_G { get; set; } = 238;
            public int TextColor_B { get; set; } = 238;
        }

        private const string CONFIG_FILE = "OverlayConfig.json";

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The folder that MainWindowViewModel's SHARED_OVERLAY_FOLDER names, created on first
        /// access.
        /// </summary>
        public static string ConfigFolder
        {
            get
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HP", "Overlay");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        private static string ConfigPath
        {
            get { return Path.Combine(ConfigFolder, CONFIG_FILE); }
        }

        /// <summary>
        /// A missing or unreadable file gives an empty list, so the caller keeps its defaults.
        /// </summary>
        public async Task<List<Config>> ReadConfigFile()
        {
            try
            {
                using (var reader = new StreamReader(ConfigPath))
                {
                    var text = await reader.ReadToEndAsync().ConfigureAwait(false);
                    return JsonConvert.DeserializeObject<List<Config>>(text) ?? new List<Config>();
                }
            }
            catch (Exception ex)
            {
                _log.Warn($"Config file not read: {ex.Message}");
                return new List<Config>();
            }
        }

        public async Task SaveConfigFile(List<Config> configs)
        {
            using (var writer = new StreamWriter(ConfigPath))
            {
                await writer.WriteAsync(JsonConvert.SerializeObject(configs, Formatting.Indented)).ConfigureAwait(false);
            }
        }

        public void SaveConfigFile_sync(Config config)
        {
            File.WriteAllText(ConfigPath, JsonConvert.SerializeObject(new List<Config> { config }, Formatting.Indented));
        }
    }
}
