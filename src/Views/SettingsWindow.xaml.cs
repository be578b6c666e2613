using System.Windows;
using System.Windows.Controls;
using OMENOverlay.Models;
using OMENOverlay.ViewModels;
using MenuItem = OMENOverlay.Models.MenuItem;

namespace OMENOverlay.Views
{
    /// <summary>
    /// The settings panel. Its code-behind turns control events into the view model's commands;
    /// slider changes that the bindings make before the window has loaded reach none of them.
    /// </summary>
    public partial class SettingsWindow : Window
    {
        private readonly SettingsViewModel _viewModel;
        private bool _isTransparencyDragging;

        public SettingsWindow(SettingsViewModel viewModel)
        {
            _viewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
        }

        private void HotkeyComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _viewModel.ComboBoxSelectedChangeCommand.Execute(_viewModel.HotkeyComboBox);
        }

        private void BackgroundTransparency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsLoaded && !_isTransparencyDragging)
            {
                _viewModel.BackgroundTransparencyChange(e.NewValue);
            }
        }

        private void TextTransparency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsLoaded && !_isTransparencyDragging)
            {
                _viewModel.TextTransparencyChange(e.NewValue);
            }
        }

        private void Transparency_DragStarted(object sender, RoutedEventArgs e)
        {
            _isTransparencyDragging = true;
            _viewModel.TransparencyDragStartedCommand.Execute(null);
        }

        private void Transparency_DragCompleted(object sender, RoutedEventArgs e)
        {
            _isTransparencyDragging = false;
            _viewModel.TransparencyDragCompletedCommand.Execute(null);
        }

        private void Hue_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsLoaded)
            {
                _viewModel.HueValueChanged.Execute(e);
            }
        }

        private void Bright_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsLoaded)
            {
                _viewModel.BrightValueChanged.Execute(e);
            }
        }

        private void RGBTextBox_Event(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)((FrameworkElement)sender).DataContext;
            item.MenuAdvancedCommand.Execute(new ColorInputEventData { EventName = e.RoutedEvent.Name, RGBIndex = item.MenuIndex });
        }
    }
}
