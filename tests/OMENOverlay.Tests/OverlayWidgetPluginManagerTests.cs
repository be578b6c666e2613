/*
 * Checks LoadPlugins in two cases. The first folder is shaped like the program's plugin folder:
 * the built SystemWidgets.dll is copied into a subfolder, and a plain text file named .dll sits at
 * the top level. Only the two widgets may come back from it. The second case is a folder that does
 * not exist, which must give no widgets.
 */
using System;
using System.IO;
using System.Linq;
using OMENOverlay.Utilities;
using Xunit;

namespace OMENOverlay.Tests
{
    /// <summary>
    /// Plugin loading from a folder laid out as the program's Overlay/Plugins folder.
    /// </summary>
    public class OverlayWidgetPluginManagerTests
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        [Fact]
        public void LoadPlugins_ReturnsEveryWidgetInTheSubfoldersAndSkipsFilesThatDoNotLoad()
        {
            var pluginFolder = Directory.CreateDirectory(Path.Combine(_folder, "SystemWidgets")).FullName;
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SystemWidgets.dll"), Path.Combine(pluginFolder, "SystemWidgets.dll"));
            File.WriteAllText(Path.Combine(_folder, "NotAnAssembly.dll"), "not an assembly");

            var widgets = OverlayWidgetPluginManager.LoadPlugins(_folder);

            // Sorting makes the check independent of the order in which the widgets are found.
            Assert.Equal(new[] { "Clock/System", "Uptime/System" }, widgets.Select(w => w.ID + "/" + w.Category).OrderBy(s => s));
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void LoadPlugins_ReturnsNoWidgetForAMissingFolder()
        {
            Assert.Empty(OverlayWidgetPluginManager.LoadPlugins(_folder));
        }
    }
}
