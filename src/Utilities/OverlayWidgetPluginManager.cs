using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using OMENOverlayLib.Models;

namespace OMENOverlay.Utilities
{
    /// <summary>
    /// Loads widget plugins: every public, non-abstract OverlayWidget subclass in the assemblies
    /// under a folder. Plugins carry no OMENOverlayLib of their own; it resolves from the program's
    /// folder, so host and plugins share one OverlayWidget type.
    /// </summary>
    public static class OverlayWidgetPluginManager
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static List<OverlayWidget> LoadPlugins(string folder)
        {
            var widgets = new List<OverlayWidget>();
            if (!Directory.Exists(folder))
            {
                return widgets;
            }

            foreach (var file in Directory.GetFiles(folder, "*.dll", SearchOption.AllDirectories))
            {
                try
                {
                    var types = Assembly.LoadFrom(file).GetExportedTypes()
                        .Where(t => t.IsSubclassOf(typeof(OverlayWidget)) && !t.IsAbstract);
                    widgets.AddRange(types.Select(t => (OverlayWidget)Activator.CreateInstance(t)));
                }
                catch (Exception ex)
                {
                    _log.Error($"Plugin not loaded: {file}: {ex.Message}");
                }
            }
            return widgets;
        }
    }
}
