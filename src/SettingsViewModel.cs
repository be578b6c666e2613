/*
 * Backs the overlay settings page: it loads the saved configuration list, takes its first entry as
 * the working _config, and builds bindable menu items, sliders and text boxes from it. User
 * actions arrive through lazily created Prism DelegateCommands, which update the bound property
 * and _config, then hand _config to _mainVM.UpdateConfig. Text color has two modes kept in
 * TextColorIndex. A non-negative value is an index into the basic palette, and -1 marks an
 * advanced color chosen with the hue and lightness sliders or typed R, G, B values, with
 * _saturationValue carried between them. Writing to storage goes through FileHandler in
 * SaveConfigFile and SaveFinalConfigFile.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using OMENOverlay.Models;
using OMENOverlay.Properties;
using OMENOverlay.Utilities;
using HP.Omen.Core.UI.Common.Converter;
using HP.Omen.Core.UI.Common.Models;
using System.Text.RegularExpressions;
using Prism.Events;
using System.Windows.Media.Animation;
using MenuItem = OMENOverlay.Models.MenuItem;

namespace OMENOverlay.ViewModels
{
    public class SettingsViewModel : BindableBase
    {
        private IContainerExtension _container;
        private IRegionManager _regionManager;
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Created in InitSettings; LoadConfig and both save methods go through it, so it must
        /// exist before they run.
        /// </summary>
        private FileHandler _fh;
        private List<FileHandler.Config> _configs = new List<FileHandler.Config>();
        /// <summary>
        /// Working settings record that the handlers edit in place; it starts as a default Config
        /// and is replaced by the first loaded entry.
        /// </summary>
        private FileHandler.Config _config = new FileHandler.Config();
        /// <summary>
        /// Receives _config after changes; it is assigned from outside this class, and the handlers
        /// that call UpdateConfig need it set first.
        /// </summary>
        public MainWindowViewModel _mainVM;

        private IMenuItem _hotkeyComboBox;
        private bool _isAutoHideEnabled;
        private bool _isAutoHideFiveSeconds;
        private bool _isAutoHideTenSeconds;
        /// <summary>
        /// The transparency values are integers, and the *Change methods round slider doubles with
        /// Convert.ToInt32, so 72.5 becomes 72 because halves round to even.
        /// </summary>
        private int _backgroundTransparency = 100;
        private int _textTransparency = 100;
        private SolidColorBrush _activeTextColor;
        private IMenuItem _colorPickerBasicBtn;
        private IMenuItem _colorPickerAdvancedBtn;
        /// <summary>
        /// Mirrors the advanced button's checked state and is refreshed each time
        /// ColorPickerAdvancedBtn is read.
        /// </summary>
        protected bool HPA_AdvColorUsage = false;
        /// <summary>
        /// Saturation reused when the sliders rebuild a color, since they set only hue and
        /// lightness; it is recomputed from each new RGB value.
        /// </summary>
        protected double _saturationValue = 1;
        private Visibility _visibilityBasic;
        private SolidColorBrush _hueThumbColor;
        private double _hueValue;
        private DelegateCommand<RoutedPropertyChangedEventArgs<double>> _hueValueChanged;
        private SolidColorBrush _brightThumbColor;
        private double _brightValue;
        private DelegateCommand<RoutedPropertyChangedEventArgs<double>> _brightValueChanged;

        /// <summary>
        /// Last accepted text for each channel, indexed by CommonColorPickerConsts; it is compared
        /// with the text boxes to tell real edits from echoes and to restore rejected input.
        /// </summary>
        private string[] _rgbValue = new string[3] { "0", "0", "0" };
        private ObservableCollection<MenuItem> _rgbTextBoxCollection;
        private DelegateCommand<object> _rgbTextBoxCommand;
        /// <summary>
        /// True while an RGB text box holds keyboard focus; it decides whether text changes count
        /// as user edits and whether slider moves may overwrite the boxes.
        /// </summary>
        private bool _isRGBTextboxGotFocus = false;

        /// <summary>
        /// Matches any character that is not a digit, so a single match rejects the text.
        /// </summary>
        private readonly Regex _rgbRegEx = new Regex("[^0-9]");

        public static List<string> HotkeyList = new List<string>();

        private ResourceDictionary StyleResource;
        private ObservableCollection<MenuItem> _textColorCollection = new ObservableCollection<MenuItem>();
        private DelegateCommand<ComboBoxMenuItem> _comboBoxSelectedChangeCommand;
        private DelegateCommand<MenuItem> _textBasicColorCommand;
        private DelegateCommand _autoHideCommand;
        private DelegateCommand _transparencyDragStartedCommand;
        private DelegateCommand _transparencyDragCompletedCommand;

        /// <summary>
        /// The names of these members, from ToString, are stored in the mode buttons' MenuData and
        /// compared in ColorPickerBasicAdvChanged; Basic's value 0 is also the threshold for basic
        /// palette indexes.
        /// </summary>
        public enum ColorPicker
        {
            Basic = 0,
            Advanced = 1
        }

        public IMenuItem HotkeyComboBox { get => _hotkeyComboBox; set => SetProperty(ref _hotkeyComboBox, value); }
        public bool IsAutoHideEnabled { get => _isAutoHideEnabled; set 
            { if (_isAutoHideEnabled != value) SetProperty(ref _isAutoHideEnabled, value); } }
        public bool IsAutoHideFiveSeconds { get => _isAutoHideFiveSeconds; set 
        { if (_isAutoHideFiveSeconds != value) SetProperty(ref _isAutoHideFiveSeconds, value); } }
        public bool IsAutoHideTenSeconds { get => _isAutoHideTenSeconds; set 
        { if (_isAutoHideTenSeconds != value) SetProperty(ref _isAutoHideTenSeconds, value); } }
        public int BackgroundTransparency { get => _backgroundTransparency; set 
        { if (_backgroundTransparency != value) SetProperty(ref _backgroundTransparency, value); } }
        public int TextTransparency { get => _textTransparency; set 
        { if (_textTransparency != value) SetProperty(ref _textTransparency, value); } }
        
        public SolidColorBrush ActiveTextColor { get => _activeTextColor; set {
                if (_activeTextColor != value)
                {
                    SetProperty(ref _activeTextColor, value);
                }
            } }
        public IMenuItem ColorPickerBasicBtn { get => _colorPickerBasicBtn; set => SetProperty(ref _colorPickerBasicBtn, value); }
        public IMenuItem ColorPickerAdvancedBtn
        {
            // Reading the button also copies its checked state into HPA_AdvColorUsage, so the
            // field follows the UI whenever the property is read.
            get
            {
                HPA_AdvColorUsage = _colorPickerAdvancedBtn.MenuChecked;
                return _colorPickerAdvancedBtn;
            }
            set => SetProperty(ref _colorPickerAdvancedBtn, value);
        }
        public Visibility VisibilityBasic { get => _visibilityBasic; set => SetProperty(ref _visibilityBasic, value); }
        public SolidColorBrush HueThumbColor { get => _hueThumbColor; set => SetProperty(ref _hueThumbColor, value); }
        public double HueValue { get => _hueValue; set => SetProperty(ref _hueValue, value); }
        public DelegateCommand<RoutedPropertyChangedEventArgs<double>> HueValueChanged { get => _hueValueChanged; set => SetProperty(ref _hueValueChanged, value); }
        public SolidColorBrush BrightThumbColor { get => _brightThumbColor; set => SetProperty(ref _brightThumbColor, value); }
        public double BrightValue { get => _brightValue; set => SetProperty(ref _brightValue, value); }
        public DelegateCommand<RoutedPropertyChangedEventArgs<double>> BrightValueChanged { get => _brightValueChanged; set => SetProperty(ref _brightValueChanged, value); }
        public ObservableCollection<MenuItem> RGBTextBoxCollection { get => _rgbTextBoxCollection; set => SetProperty(ref _rgbTextBoxCollection, value); }
        /// <summary>
        /// Command properties build their DelegateCommand on first access and reuse it afterwards.
        /// </summary>
        public DelegateCommand<object> RGBTextBoxCommand => _rgbTextBoxCommand ??= new DelegateCommand<object>(OnRGBTextBoxEvent);
        public ObservableCollection<MenuItem> TextColorCollection { get => _textColorCollection; set => SetProperty(ref _textColorCollection, value); }
        public DelegateCommand<ComboBoxMenuItem> ComboBoxSelectedChangeCommand => _comboBoxSelectedChangeCommand ??=
            new DelegateCommand<ComboBoxMenuItem>(HotkeyChange);

        public DelegateCommand<MenuItem> TextBasicColorCommand => _textBasicColorCommand ??=
            new DelegateCommand<MenuItem>(TextBasicColorChange);
        public DelegateCommand AutoHideCommand => _autoHideCommand ??=
            new DelegateCommand(AutoHideChange);
        public DelegateCommand TransparencyDragStartedCommand => _transparencyDragStartedCommand ??=
            new DelegateCommand(DragStarted);
        public DelegateCommand TransparencyDragCompletedCommand => _transparencyDragCompletedCommand ??=
            new DelegateCommand(DragCompleted);

        private DelegateCommand<MenuItem> _colorPickerBasicAdvClickCommand;

        public DelegateCommand<MenuItem> ColorPickerBasicAdvClickCommand =>
            _colorPickerBasicAdvClickCommand ??= new DelegateCommand<MenuItem>(ColorPickerBasicAdvChanged);

        /// <summary>
        /// The style dictionary is built before InitSettings because InitHotkey looks up the combo
        /// box styles in it.
        /// </summary>
        public SettingsViewModel(IEventAggregator eventAggregator, IContainerExtension container, IRegionManager regionManager) : base()
        {
            _container = container;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            
            StyleResource = new ResourceDictionary 
            {
                Source = new Uri("/OMENOverlay;component/Styles/OverlayWindowStyle.xaml", UriKind.RelativeOrAbsolute)
            };

            InitSettings();
        }

        /// <summary>
        /// Leaves StyleResource and _fh unset and loads no settings.
        /// </summary>
        public SettingsViewModel() : base()
        {
        }

        [ExcludeFromCodeCoverage]
        public void InitSettings()
        {
            _fh = new FileHandler();
            _configs = LoadConfig();
            if (_configs.Count > 0)
            {
                _config = _configs[0];
            }

            HotkeyComboBox = InitHotkey(_config);
            IsAutoHideEnabled = _config.AutoHideEnabled;

            // Only 5 and 10 are recognized; any other stored time, such as 0 or 7, falls back to
            // five seconds.
            switch (_config.AutoHideTime)
            {
                case 5:
                    this.IsAutoHideFiveSeconds = true;
                    this.IsAutoHideTenSeconds = false;
                    break;
                case 10:
                    this.IsAutoHideFiveSeconds = false;
                    this.IsAutoHideTenSeconds = true;
                    break;
                default:
                    this.IsAutoHideFiveSeconds = true;
                    this.IsAutoHideTenSeconds = false;
                    break;
            }

            this.BackgroundTransparency = _config.BackgroundTransparency;
            this.TextTransparency = _config.TextTransparency;

            // The basic button is checked for TextColorIndex >= 0 and the advanced button for
            // negative values, so exactly one of them starts checked.
            ColorPickerBasicBtn = GetColorPickerBasicBtn("BasicAdvButton", Resources.Text_Basic_Capital,
                (_config.TextColorIndex >= (int) ColorPicker.Basic));
            ColorPickerAdvancedBtn = GetColorPickerAdvBtn("BasicAdvButton", Resources.Text_Advanced_Capital,
                (_config.TextColorIndex < 0));
            
            for (int i = 0; i < TextColor.TextBasicColorDefinition.Count; ++i)
            {
                TextColorCollection.Add(CreateTextColorMenuItem(i, TextBasicColorCommand));
            }
            RGBTextBoxCollection = GetRGBTextBoxCollection();

            // A stored palette index selects that palette brush and resets the sliders to hue 0
            // and lightness 100.
            if (_config.TextColorIndex >= 0)
            {
                VisibilityBasic = Visibility.Visible;
                ActiveTextColor = (SolidColorBrush)TextColorCollection[_config.TextColorIndex].MenuColor;
                HueValue = 0;
                BrightValue = 100;
            }
            else
            {
                // Advanced mode recovers saturation, hue and lightness from the stored RGB so the
                // sliders match the saved color; the channels are cast to byte for the brush.
                VisibilityBasic = Visibility.Collapsed;
                _saturationValue = KBAdvColorConverter.ConvertRGBtoHSL(
                    _config.TextColor_R, _config.TextColor_G, _config.TextColor_B,
                    SharedLightingConsts.HSL.Sat);
                HueValue = KBAdvColorConverter.ConvertRGBtoHSL(
                    _config.TextColor_R, _config.TextColor_G, _config.TextColor_B,
                    SharedLightingConsts.HSL.Hue);
                BrightValue = KBAdvColorConverter.ConvertRGBtoHSL(
                    _config.TextColor_R, _config.TextColor_G, _config.TextColor_B,
                    SharedLightingConsts.HSL.Light);
                ActiveTextColor = new SolidColorBrush(Color.FromRgb(
                    (byte)_config.TextColor_R, (byte)_config.TextColor_G, (byte)_config.TextColor_B));
            }
            // In both modes the thumbs and the RGB boxes start from the active color.
            HueThumbColor = BrightThumbColor = ActiveTextColor;
            UpdateRGBTextBox(ActiveTextColor);

            HueValueChanged = new DelegateCommand<RoutedPropertyChangedEventArgs<double>>(OnHueValueChanged);
            BrightValueChanged = new DelegateCommand<RoutedPropertyChangedEventArgs<double>>(OnBrightValueChanged);
        }

        /// <summary>
        /// MenuName holds the palette index as text, which TextBasicColorChange parses back; only
        /// the item matching the saved index starts checked.
        /// </summary>
        private MenuItem CreateTextColorMenuItem(int index, DelegateCommand<MenuItem> cmd)
        {
            var menu = new MenuItem
            {
                MenuName = index.ToString(),
                MenuColor = new SolidColorBrush
                {
                    Color = Color.FromRgb(Convert.ToByte(TextColor.TextBasicColorDefinition[index].R),
                        Convert.ToByte(TextColor.TextBasicColorDefinition[index].G),
                        Convert.ToByte(TextColor.TextBasicColorDefinition[index].B))
                },
                MenuChecked = _config.TextColorIndex == index,
                MenuCommand = cmd
            };

            return menu;
        }

        [ExcludeFromCodeCoverage]
        public IMenuItem InitHotkey(FileHandler.Config config)
        {
            var menuItem = new ComboBoxMenuItem()
            {
                MenuStyle = StyleResource["ComboBoxStyle1"] as Style,
                MenuItemContainerStyle = StyleResource["ComboBoxItemStyle1"] as Style,
                MenuSelectionChangedCommand = ComboBoxSelectedChangeCommand,
                MenuItemsSource = new ObservableCollection<IMenuItem>
                {
                    new MenuItem() {MenuName = Resources.Text_Hotkey_1},
                    new MenuItem() {MenuName = Resources.Text_Hotkey_2},
                    new MenuItem() {MenuName = Resources.Text_Hotkey_3},
                    new MenuItem() {MenuName = Resources.Text_Hotkey_4},
                    new MenuItem() {MenuName = Resources.Text_Hotkey_5}
                },
                MenuSelectedIndex = config.Hotkey
            };

            return menuItem;
        }

        /// <summary>
        /// Each box carries its channel slot in MenuIndex and starts from _rgbValue, which is "0"
        /// for all three channels until UpdateRGBTextBox runs.
        /// </summary>
        public ObservableCollection<MenuItem> GetRGBTextBoxCollection()
        {
            var menulist = new ObservableCollection<MenuItem>()
            {
                new MenuItem {MenuIndex=CommonColorPickerConsts.Red, MenuName = _rgbValue[CommonColorPickerConsts.Red], MenuAdvancedCommand = RGBTextBoxCommand},
                new MenuItem {MenuIndex=CommonColorPickerConsts.Green, MenuName = _rgbValue[CommonColorPickerConsts.Green], MenuAdvancedCommand = RGBTextBoxCommand},
                new MenuItem {MenuIndex=CommonColorPickerConsts.Blue, MenuName = _rgbValue[CommonColorPickerConsts.Blue], MenuAdvancedCommand = RGBTextBoxCommand}
            };

            return menulist;
        }

        protected virtual void HotkeyChange(ComboBoxMenuItem obj)
        {
            _config.Hotkey = obj.MenuSelectedIndex;
            _mainVM.UpdateConfig(_config);
        }

        /// <summary>
        /// The radio pair is reduced to one number, 5 when the five-second option is set and 10
        /// otherwise; _config is pushed only when the enabled state or the time differs.
        /// </summary>
        private void AutoHideChange()
        {
            int autoHideTime = IsAutoHideFiveSeconds ? 5 : 10;
            if ((_config.AutoHideEnabled != IsAutoHideEnabled) || (_config.AutoHideTime != autoHideTime))
            {
                _config.AutoHideEnabled = IsAutoHideEnabled;
                _config.AutoHideTime = autoHideTime;
                _mainVM.UpdateConfig(_config);
            }
        }

        /// <summary>
        /// Unchecks every palette item except the clicked one, whose checked state is left as the
        /// control set it, then applies its index.
        /// </summary>
        private void TextBasicColorChange(MenuItem obj)
        {
            foreach (var basic in TextColorCollection)
            {
                if (basic.MenuName != obj.MenuName)
                {
                    basic.MenuChecked = false;
                }
            }

            SetTextColorAsBasic(Convert.ToInt32(obj.MenuName));
        }

        /// <summary>
        /// Copies the palette's RGB into _config along with the index, so the stored channels
        /// describe the shown color in basic mode too.
        /// </summary>
        private void SetTextColorAsBasic(int index)
        {
            ActiveTextColor = (SolidColorBrush)TextColorCollection[index].MenuColor;
            _config.TextColorIndex = index;
            _config.TextColor_R = TextColor.TextBasicColorDefinition[_config.TextColorIndex].R;
            _config.TextColor_G = TextColor.TextBasicColorDefinition[_config.TextColorIndex].G;
            _config.TextColor_B = TextColor.TextBasicColorDefinition[_config.TextColorIndex].B;
            _mainVM.UpdateConfig(_config);
        }

        /// <summary>
        /// TextColorIndex -1 marks advanced mode; InitSettings relies on it to rebuild the sliders
        /// from the stored RGB.
        /// </summary>
        private void SetTextColorAsAdvanced(SolidColorBrush newColor)
        {
            ActiveTextColor = newColor;
            _config.TextColorIndex = -1;
            _config.TextColor_R = newColor.Color.R;
            _config.TextColor_G = newColor.Color.G;
            _config.TextColor_B = newColor.Color.B;
            _mainVM.UpdateConfig(_config);
        }

        private void DragStarted()
        {
            
        }

        /// <summary>
        /// Transparency is committed when a drag ends; each changed value triggers its own
        /// UpdateConfig call, so changing both sends two updates.
        /// </summary>
        private void DragCompleted()
        {
            if (_config.BackgroundTransparency != BackgroundTransparency)
            {
                _config.BackgroundTransparency = BackgroundTransparency;
                _mainVM.UpdateConfig(_config);
            }

            if (_config.TextTransparency != TextTransparency)
            {
                _config.TextTransparency = TextTransparency;
                _mainVM.UpdateConfig(_config);
            }
        }

        /// <summary>
        /// Writes the rounded value to both the property and _config and pushes it without
        /// comparing it with the old value, unlike DragCompleted.
        /// </summary>
        public void BackgroundTransparencyChange(double newValue)
        {
            _config.BackgroundTransparency = BackgroundTransparency = Convert.ToInt32(newValue);
            _mainVM.UpdateConfig(_config);
        }

        public void TextTransparencyChange(double newValue)
        {
            _config.TextTransparency = TextTransparency = Convert.ToInt32(newValue);
            _mainVM.UpdateConfig(_config);
        }

        /// <summary>
        /// Both mode buttons share one group name and one click command; MenuData carries the enum
        /// name that ColorPickerBasicAdvChanged uses to tell them apart.
        /// </summary>
        public IMenuItem GetColorPickerBasicBtn(String groupName, String menuName, bool bChecked)
        {
            var menuItem = new MenuItem()
            {
                MenuCommand = ColorPickerBasicAdvClickCommand,
                MenuData = ColorPicker.Basic.ToString(),
                MenuChecked = bChecked,
                MenuGroupName = groupName,
                MenuName = menuName
            };

            return menuItem;
        }

        public IMenuItem GetColorPickerAdvBtn(String groupName, string menuName, bool bChecked)
        {
            var menuItem = new MenuItem()
            {
                MenuCommand = ColorPickerBasicAdvClickCommand,
                MenuData = ColorPicker.Advanced.ToString(),
                MenuChecked = bChecked,
                MenuGroupName = groupName,
                MenuName = menuName
            };

            return menuItem;
        }

        [ExcludeFromCodeCoverage]
        protected virtual void ColorPickerBasicAdvChanged(MenuItem obj)
        {
            if (obj.MenuData.Equals(ColorPicker.Basic.ToString()))
            {
                VisibilityBasic = Visibility.Visible;
                // With an empty palette, switching to basic changes only the visibility.
                if (TextColorCollection.Count > 0)
                {
                    for (int i = 0; i < TextColorCollection.Count; ++i)
                    {
                        TextColorCollection[i].MenuChecked = false;
                    }
                    TextColorCollection[0].MenuChecked = true;
                    SetTextColorAsBasic(0);
                }
            }
            else
            {
                VisibilityBasic = Visibility.Collapsed;
                _config.TextColorIndex = -1;
                _config.TextColor_R = 255;
                _config.TextColor_G = 255;
                _config.TextColor_B = 255;

                HueValue = 0;
                BrightValue = 100;
                var brush = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                // The white brush goes to both thumbs and then into _config through
                // SetTextColorAsAdvanced.
                HueThumbColor = BrightThumbColor = brush;
                SetTextColorAsAdvanced(brush);
            }
        }

        [ExcludeFromCodeCoverage]
        protected virtual void OnHueValueChanged(RoutedPropertyChangedEventArgs<double> obj)
        {
            var slider = obj.Source as Slider;
            SliderValueChangedProcess(slider.Value, BrightValue);
        }

        [ExcludeFromCodeCoverage]
        protected virtual void OnBrightValueChanged(RoutedPropertyChangedEventArgs<double> obj)
        {
            var slider = obj.Source as Slider;
            SliderValueChangedProcess(HueValue, slider.Value);
        }

        [ExcludeFromCodeCoverage]
        protected void SliderValueChangedProcess(double hValue, double lValue)
        {
            if (hValue < 0) hValue = 0;
            if (lValue < 0) lValue = 0;

            double hue = Math.Round(hValue, 0);
            // rgb 로 변환해서 color 변환
            double light = lValue / 100;

            // The converter's result is prefixed with '#' and parsed into a brush by conv;
            // saturation is then read back from that brush, so later slider moves start from the
            // rounded RGB color.
            var color = KBAdvColorConverter.ConvertHSLtoRGB(hue, _saturationValue, light);
            var brush = (SolidColorBrush)KBAdvColorConverter.conv.ConvertFromString("#" + color);
            _saturationValue = KBAdvColorConverter.ConvertRGBtoHSL(brush.Color.R,
                brush.Color.G, brush.Color.B, SharedLightingConsts.HSL.Sat);
            HueThumbColor = BrightThumbColor = brush;

            // While the user is typing in an RGB box, slider-driven updates leave the boxes alone
            // so they don't overwrite the edit.
            if (!_isRGBTextboxGotFocus)
            {
                UpdateRGBTextBox(brush);
            }

            SetTextColorAsAdvanced(brush);
        }

        [ExcludeFromCodeCoverage]
        public void UpdateRGBTextBox(SolidColorBrush brush)
        {
            RGBTextBoxCollection[CommonColorPickerConsts.Red].MenuName = _rgbValue[CommonColorPickerConsts.Red] = brush.Color.R.ToString();
            RGBTextBoxCollection[CommonColorPickerConsts.Green].MenuName = _rgbValue[CommonColorPickerConsts.Green] = brush.Color.G.ToString();
            RGBTextBoxCollection[CommonColorPickerConsts.Blue].MenuName = _rgbValue[CommonColorPickerConsts.Blue] = brush.Color.B.ToString();
        }

        [ExcludeFromCodeCoverage]
        private void OnRGBTextBoxEvent(object param)
        {
            var eventArgs = param as ColorInputEventData;
            if (eventArgs.EventName.Equals(TextBoxBase.TextChangedEvent.Name))
            {
                var index = eventArgs.RGBIndex;
                // Text equal to _rgbValue was set by code or restored, so nothing more happens.
                if (!(RGBTextBoxCollection[index].MenuName).Equals(_rgbValue[index]))
                {
                    // Without focus the change came from elsewhere, so it is only recorded.
                    if (!_isRGBTextboxGotFocus)
                    {
                        _rgbValue[index] = RGBTextBoxCollection[index].MenuName;
                        return;
                    }

                    // The text must be digits only. An empty box passes this test and becomes "0".
                    // A digit string out of range becomes "255": for example "300", or
                    // "99999999999", whose overflow IsRGBText treats as invalid.
                    if (IsNumericText(RGBTextBoxCollection[index].MenuName))
                    {
                        if (RGBTextBoxCollection[index].MenuName.Equals(String.Empty))
                        {
                            RGBTextBoxCollection[index].MenuName = 0.ToString();
                        }
                        else if (!IsRGBText(RGBTextBoxCollection[index].MenuName))
                        {
                            RGBTextBoxCollection[index].MenuName = 255.ToString();
                        }

                        _rgbValue[index] = RGBTextBoxCollection[index].MenuName;

                        // The other two channels come from their last accepted text, so one edit
                        // changes only its own channel.
                        byte red = byte.Parse(_rgbValue[CommonColorPickerConsts.Red]);
                        byte green = byte.Parse(_rgbValue[CommonColorPickerConsts.Green]);
                        byte blue = byte.Parse(_rgbValue[CommonColorPickerConsts.Blue]);

                        var brush = new SolidColorBrush(Color.FromRgb(red, green, blue));
                        // The sliders are moved to match the typed color, and saturation is stored
                        // for the next slider-driven change.
                        _saturationValue = KBAdvColorConverter.ConvertRGBtoHSL(red, green, blue, SharedLightingConsts.HSL.Sat);
                        HueValue = KBAdvColorConverter.ConvertRGBtoHSL(red, green, blue, SharedLightingConsts.HSL.Hue);
                        BrightValue = KBAdvColorConverter.ConvertRGBtoHSL(red, green, blue, SharedLightingConsts.HSL.Light);
                        HueThumbColor = BrightThumbColor = brush;

                        SetTextColorAsAdvanced(brush);
                    }
                    else
                    {
                        // Text with any non-digit, such as "12a" or "-5", is reverted to the last
                        // accepted value.
                        RGBTextBoxCollection[index].MenuName = _rgbValue[index];
                    }
                }
            }
            else
            {
                _isRGBTextboxGotFocus = eventArgs.EventName.Equals(UIElement.GotKeyboardFocusEvent.Name);
            }
        }

        /// <summary>
        /// True when the text contains no non-digit character, which includes the empty string.
        /// </summary>
        public bool IsNumericText(string text)
        {
            return !_rgbRegEx.IsMatch(text);
        }

        /// <summary>
        /// Accepts integers 0 through 255; text that int.Parse rejects, including values that
        /// overflow, yields false.
        /// </summary>
        public bool IsRGBText(string text)
        {
            try
            {
                int value = int.Parse(text);
                if ((value < 0) || (value > 255))
                {
                    return false;
                }

                return true;
            }
            catch
            {

            }
            return false;
        }

        public List<FileHandler.Config> LoadConfig()
        {
            // The read runs on the thread pool and its continuation is not bound to the caller's
            // context, so the blocking Wait does not depend on the calling thread being free.
            var loadConfig = Task.Run(async () => await _fh.ReadConfigFile().ConfigureAwait(false));

            loadConfig.Wait();

            //If file is not available or corrupted then return default value.
            if (loadConfig.Result.Count > 0)
            {
                return loadConfig.Result;
            }
            else
            {
                // The default is a single basic-mode entry: the first hotkey, five-second auto
                // hide, transparency values of 100, and palette index 0 with all channels at 238.
                return new List<FileHandler.Config>()
                {
                    new FileHandler.Config()
                    {
                        Hotkey=0,
                        AutoHideEnabled=true,
                        AutoHideTime=5,
                        BackgroundTransparency=100,
                        TextTransparency=100,
                        TextColorIndex=0,
                        TextColor_R=238,
                        TextColor_G=238,
                        TextColor_B=238
                    }
                };
            }
        }

        /// <summary>
        /// Passes the given list to FileHandler; _config is not involved.
        /// </summary>
        public async Task SaveConfigFile(List<FileHandler.Config> newConfig)
        {
            await _fh.SaveConfigFile(newConfig);
        }

        /// <summary>
        /// Pushes the current _config to the main view model, then saves it with FileHandler's
        /// synchronous save once UpdateConfig returns.
        /// </summary>
        public void SaveFinalConfigFile()
        {
            _mainVM.UpdateConfig(_config);
            _fh.SaveConfigFile_sync(_config);
        }
    }
}
