using System;
using System.Windows;
using System.Windows.Interop;
using OMENOverlay.Utilities;
using OMENOverlay.ViewModels;

namespace OMENOverlay.Views
{
    /// <summary>
    /// The selector window. It starts hidden once loaded; the hotkey message shows it.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly MainWindowViewModel _viewModel;

        public MainWindow(MainWindowViewModel viewModel)
        {
            _viewModel = viewModel;
            _viewModel.Window = this;
            DataContext = viewModel;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel.LoadedCommand.Execute(null);
            WindowHelper.HideWindow(new WindowInteropHelper(this).Handle);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _viewModel.WindowDisposed();
        }

        private void Window_MouseActivity(object sender, RoutedEventArgs e)
        {
            _viewModel.ResetAutoHide();
        }

        private void LaunchButton_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.LaunchOGH();
        }

        /// <summary>
        /// Opens the settings panel over the selector; auto-hide waits until it closes, and its
        /// config is saved then.
        /// </summary>
        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            var app = (App)Application.Current;
            _viewModel._settingWindowLaunched = true;
            _viewModel.SettingLaunched();
            var settingsViewModel = new SettingsViewModel(app.EventAggregator, app.Container, app.RegionManager) { _mainVM = _viewModel };
            new SettingsWindow(settingsViewModel) { Owner = this }.ShowDialog();
            settingsViewModel.SaveFinalConfigFile();
            _viewModel._settingWindowLaunched = false;
            _viewModel.SettingClosed();
        }
    }
}
