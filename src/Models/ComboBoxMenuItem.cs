using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using HP.Omen.Core.UI.Common.Models;

namespace OMENOverlay.Models
{
    /// <summary>
    /// A combo box of the settings panel: its styles, choices, selected index and the command that
    /// a selection change executes.
    /// </summary>
    public class ComboBoxMenuItem : IMenuItem
    {
        public bool MenuChecked { get; set; }
        public Style MenuStyle { get; set; }
        public Style MenuItemContainerStyle { get; set; }
        public ICommand MenuSelectionChangedCommand { get; set; }
        public ObservableCollection<IMenuItem> MenuItemsSource { get; set; }
        public int MenuSelectedIndex { get; set; }
    }
}
