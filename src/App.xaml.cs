using System.IO;
using System.Windows;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using OMENOverlay.Utilities;
using OMENOverlay.ViewModels;
using OMENOverlay.Views;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;

namespace OMENOverlay
{
    /// <summary>
    /// Starts the overlay: logging to a file beside the config, the selector's view model and its
    /// window. The program ends when the selector window closes.
    /// </summary>
    public partial class App : Application
    {
        public IEventAggregator EventAggregator { get; } = new EventAggregator();

        public IContainerExtension Container { get; } = new ContainerExtension();

        public IRegionManager RegionManager { get; } = new RegionManager();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var appender = new FileAppender
            {
                File = Path.Combine(FileHandler.ConfigFolder, "OMENOverlay.log"),
                Layout = new PatternLayout("%date %-5level %logger - %message%newline")
            };
            appender.ActivateOptions();
            BasicConfigurator.Configure(appender);

            MainWindow = new MainWindow(new MainWindowViewModel(EventAggregator, Container, RegionManager));
            MainWindow.Show();
        }
    }
}
