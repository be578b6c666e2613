using System.Windows.Input;
using System.Windows.Media;
using HP.Omen.Core.UI.Common.Models;
using Prism.Mvvm;

namespace OMENOverlay.Models
{
    /// <summary>
    /// One entry of the settings panel: a palette colour, a Basic/Advanced button, a hotkey
    /// choice or an RGB text box. Every member raises PropertyChanged.
    /// </summary>
    public class MenuItem : BindableBase, IMenuItem
    {
        private string _menuName;
        private Brush _menuColor;
        private bool _menuChecked;
        private ICommand _menuCommand;
        private int _menuIndex;
        private ICommand _menuAdvancedCommand;
        private string _menuData;
        private string _menuGroupName;

        public string MenuName { get => _menuName; set => SetProperty(ref _menuName, value); }
        public Brush MenuColor { get => _menuColor; set => SetProperty(ref _menuColor, value); }
        public bool MenuChecked { get => _menuChecked; set => SetProperty(ref _menuChecked, value); }
        public ICommand MenuCommand { get => _menuCommand; set => SetProperty(ref _menuCommand, value); }
        public int MenuIndex { get => _menuIndex; set => SetProperty(ref _menuIndex, value); }
        public ICommand MenuAdvancedCommand { get => _menuAdvancedCommand; set => SetProperty(ref _menuAdvancedCommand, value); }
        public string MenuData { get => _menuData; set => SetProperty(ref _menuData, value); }
        public string MenuGroupName { get => _menuGroupName; set => SetProperty(ref _menuGroupName, value); }
    }
}
