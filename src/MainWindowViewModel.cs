/*
 * Runs the overlay's selector window: it loads widget plugins, reads settings, and shows or hides
 * the selector and every active widget as one unit. Control arrives mainly through a per-session
 * named pipe server, whose messages toggle the overlay on a hotkey, hide it on clicks outside the
 * selector and widgets, restart an auto-hide countdown, or close the window. WindowLoaded creates
 * the file handler and the pipes, so it must run before the parameterless UpdateConfig or any show
 * or hide. Showing registers for mouse events with a helper pipe and starts a stopwatch; hiding
 * reports the elapsed time and unregisters. A static config drives widget opacity, text color, the
 * auto-hide interval and the hotkey label.
 */
using HP.Omen.Core.Common.PipeUtility;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Interop;
using Newtonsoft.Json;
using OMENOverlay.Properties;
using OMENOverlay.Utilities;
using OMENOverlayLib.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;

namespace OMENOverlay.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        private IContainerExtension _container;
        private IRegionManager _regionManager;
        private IEventAggregator _eventAggregator;

        private Window _window;
        public Window Window
        {
            get { return _window; }
            set { _window = value; }
        }

        /// <summary>
        /// Set outside this class; while true, the deactivation, click, timer and hotkey paths
        /// leave the windows shown and do not start auto-hide.
        /// </summary>
        public bool _settingWindowLaunched = false;

        private ObservableCollection<OverlayWidget> _plugins;
        public ObservableCollection<OverlayWidget> Plugins
        {
            get { return _plugins; }
        }

        private ObservableCollection<OverlayWidget> _plugins_System;
        public ObservableCollection<OverlayWidget> Plugins_System
        {
            get { return _plugins_System; }
        }

        private FileHandler _fh;

        /// <summary>
        /// Static, so every instance shares one config; it keeps default values until WindowLoaded
        /// or UpdateConfig replaces it.
        /// </summary>
        public static FileHandler.Config _config = new FileHandler.Config();

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private DelegateCommand<object> _checkedCommand;
        public DelegateCommand LoadedCommand { get; private set; }

        private DelegateCommand<object> _windowCloseCommand;

        /// <summary>
        /// Elapsed is raised on a thread-pool thread, not the UI thread, so its handler must
        /// marshal through the dispatcher.
        /// </summary>
        private System.Timers.Timer autoHideTimer = new System.Timers.Timer();
        private const string LAUNCH_OGH_CMD = @"shell:appsfolder\AD2F1837.OMENCommandCenter_v10z8vjag6ke6!AD2F1837.OMENCommandCenter";

        private static readonly string OVERLAY_FOLDER = "Overlay";
        private static string SHARED_OVERLAY_FOLDER
        {
            get
            {
                // The folder is created on demand, so any read of this property returns a path
                // that exists.
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HP", OVERLAY_FOLDER);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                return folder;
            }
        }

        /// <summary>
        /// Measures how long the selector stays shown; it is restarted on each show and stopped on
        /// each hide.
        /// </summary>
        private static Stopwatch watchGA = null;

        /// <summary>
        /// These pipes are static and created only when still null, so they are built once per
        /// process and reused by later instances.
        /// </summary>
        private static PipeServer _pipeServer = null;
        private static PipeClient _pipeOverlayHelperClient = null;
        private static PipeClient _pipeOverlaySelector_GA = null;

        private string _overlayHotkeyString = string.Empty;
        public string OverlayHotkeyString
        {
            get { return _overlayHotkeyString; }
            set
            {
                if (_overlayHotkeyString != value)
                {
                    SetProperty(ref _overlayHotkeyString, value, nameof(OverlayHotkeyString));
                }
            }
        }

        public DelegateCommand<object> CheckedCommand
        {
            // Created lazily on first read and then reused, so every System widget is bound to the
            // same command instance.
            get { return _checkedCommand = _checkedCommand ?? new DelegateCommand<object>(this.CheckBoxCheck); }
        }

        public DelegateCommand<object> WindowCloseCommand
        {
            get { return _windowCloseCommand = _windowCloseCommand ?? new DelegateCommand<object>(this.WindowClose); }
        }

        public MainWindowViewModel(IEventAggregator eventAggregator, IContainerExtension container, IRegionManager regionManager)
        {
            _container = container;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;

            OverlayWindowManager.Instance.OverlayWindowClosed += OnOverlayWindowClosedEvent;
            Application.Current.Deactivated += OnAppDeactived;

            var assemblyFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            assemblyFolder = Path.Combine(assemblyFolder, "Overlay", "Plugins");
            _log.Info($"Overlay plugin path: {assemblyFolder}");

            // Plugins are loaded from the entry assembly's folder, under Overlay\Plugins.
            _plugins = new ObservableCollection<OverlayWidget>(OverlayWidgetPluginManager.LoadPlugins(assemblyFolder));

            // Only the System category gets the checkbox command; other plugins stay in Plugins
            // without one.
            _plugins_System = new ObservableCollection<OverlayWidget>(_plugins.Where(x => x.Category == "System"));
            foreach (var item in _plugins_System)
            {
                item.MenuObjCommand = CheckedCommand;
            }

            LoadedCommand = new DelegateCommand(this.WindowLoaded);

            autoHideTimer.Elapsed += new ElapsedEventHandler(AutoHideTimer_Elapsed);

            // At this point _config still holds defaults because the file has not been read;
            // WindowLoaded applies the stored values.
            UpdateTransparencyAndColor();

            watchGA = new Stopwatch();
        }

        private void WindowLoaded()
        {
            Rect workingArea = SystemParameters.WorkArea;

            // Keeps a 150-pixel margin from the bottom-right of the work area; with a right edge
            // of 1920 and a width of 400, Left becomes 1370.
            Window.Left = workingArea.Right - Window.Width - 150;
            Window.Top = workingArea.Bottom - Window.Height - 150;

            _fh = new FileHandler();
            // The read runs on a pool thread and is awaited with ConfigureAwait(false), so
            // blocking here with Wait does not deadlock the UI context. An empty list leaves the
            // current config in place.
            Task<List<FileHandler.Config>> tlist = Task.Run(async () => await _fh.ReadConfigFile().ConfigureAwait(false));
            tlist.Wait();
            if (tlist.Result.Count > 0)
            {
                _config = tlist.Result[0];
            }

            UpdateAutoHideTimer();

            UpdateTransparencyAndColor();

            UpdateHotkeyString();

            if (_pipeServer == null)
            {
                _log.Info(string.Format("PipeServerV3={0}", Process.GetCurrentProcess().SessionId));
                // The session id suffix gives each Windows session its own pipe name, so overlays
                // in different sessions do not collide.
                _pipeServer = new PipeServerV3("HP.Omen.Overlay.UI" + Process.GetCurrentProcess().SessionId.ToString(), ReceiveMsg);
                _pipeServer.StartServer(); // Should be called once.
            }

            if (_pipeOverlayHelperClient == null)
            {
                _pipeOverlayHelperClient = new PipeClientV3("HP.Omen.OverlayHelper.DesktopApp" + Process.GetCurrentProcess().SessionId);
            }

            if (_pipeOverlaySelector_GA == null)
            {
                _pipeOverlaySelector_GA = new PipeClientV3("HP.Omen.Overlay.BG.GA" + Process.GetCurrentProcess().SessionId);
            }
        }

        private void AutoHideTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first makes the timer fire once per Start rather than repeating.
            autoHideTimer.Stop();
            if (!_settingWindowLaunched)
                Application.Current.Dispatcher.BeginInvoke(
                   System.Windows.Threading.DispatcherPriority.Normal,
                   (Action)(() =>
                   {
                       HideAllWindows();
                   }));
        }

        private void CheckBoxCheck(object obj)
        {
            if (obj is OverlayWidget ov)
            {
                if (ov.IsShown == true)
                {
                    // Opacity maps a setting to a fraction with a floor of 0.10: 0 gives 0.10, 50
                    // gives (45 + 10) / 100 = 0.55, and 100 gives 1.0.
                    OverlayWindowManager.Instance.ShowWidget(ov, (_config.BackgroundTransparency * 0.9 + 10) / 100.0, (_config.TextTransparency * 0.9 + 10) / 100.0, _config.TextColor_R, _config.TextColor_G, _config.TextColor_B);

                    /// Recording OGA - [Action: Click Widget | Label: Widget identifier]
                    bool? sendStatus = _pipeOverlaySelector_GA?.IsServerExist();
                    if (sendStatus.Value == true)
                    {
                        // Fire-and-forget, so the UI thread does not wait on the event pipe.
                        Task.Run(async () =>
                        {
                            OverlayGAArgs args = new OverlayGAArgs("OverlayWidgetClicked", ov.ID);
                            var message = new PerseusRevMsg() { FuncType = 1, SendParameter = args };
                            await _pipeOverlaySelector_GA.SendMsgAsync(message).ConfigureAwait(false);
                        }).ConfigureAwait(false);
                    }
                }
                else
                {
                    OverlayWindowManager.Instance.CloseWidget(ov);
                }
            }
        }

        private void WindowClose(object obj)
        {
            HideAllWindows();
        }

        public void WindowDisposed()
        {
            if (_pipeServer != null)
                _pipeServer.Dispose();
        }

        private void ReceiveMsg(object obj)
        {
            // Message kinds are chosen by FuncType: 1 is a hotkey or unlock, 2 a mouse click, 3
            // activity that restarts auto-hide, and 999 a terminate request.
            PerseusRevMsg message = (PerseusRevMsg)obj;
            if (message.FuncType == 1)
            {
                // The hotkey is compared as its index text: with Hotkey set to 2, only the
                // parameter "2" matches, alongside the two fixed strings.
                if (message.SendParameter.ToString() == "OGH UI" || message.SendParameter.ToString() == "Unlock" || message.SendParameter.ToString() == _config.Hotkey.ToString())
                {
                    // Invoke blocks the pipe thread until the toggle has finished on the UI
                    // thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        HitHotkey();
                    });
                }
            }
            else if (message.FuncType == 2)
            {
                _log.Info("ReceiveMsg - Mouse click event");
                if (OverlayWindowManager.Instance.IsActived == false)
                {
                    // Ignore mouse click event if Overlay windows is hidden
                    return;
                }
                if (_settingWindowLaunched == true)
                {
                    return;
                }
                // The parameter carries the click as JSON text and is parsed here into a position.
                NewMouseMessageEventArgs mouse = JsonConvert.DeserializeObject<NewMouseMessageEventArgs>(message.SendParameter.ToString());
                Application.Current.Dispatcher.Invoke(() =>
                {
                    WindowHelper.RECT rect = WindowHelper.GetWindowRect(new WindowInteropHelper(Window).Handle);
                    // The selector's rectangle is read through its native handle; a click on or
                    // inside an edge keeps the overlay open.
                    if (mouse.Position.x < rect.Left || mouse.Position.x > rect.Right || mouse.Position.y < rect.Top || mouse.Position.y > rect.Bottom)
                    {
                        // Clicks that land on any widget also keep the overlay open; only clicks
                        // outside both hide everything.
                        if (!OverlayWindowManager.Instance.IsClickInWidget(mouse.Position.x, mouse.Position.y))
                        {
                            HideAllWindows();
                        }
                    }
                });
            }
            else if (message.FuncType == 3)
            {
                // Each activity message stops and restarts the countdown, so auto-hide measures
                // idle time since the last message.
                if (_config.AutoHideEnabled == true)
                {
                    autoHideTimer.Stop();
                    // The countdown restarts only while the overlay is shown and settings are
                    // closed.
                    if (OverlayWindowManager.Instance.IsActived == true && _settingWindowLaunched == false)
                    {
                        autoHideTimer.Start();
                    }
                }
            }
            else if (message.FuncType == 999)
            {
                if (message.SendParameter.ToString() == "Terminate")
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Window.Close();
                    });
                }
            }
        }

        private void OnAppDeactived(object sender, EventArgs e)
        {
            _log.Info("OnAppDeactived");

            if (_settingWindowLaunched == false)
            {
                // When the application loses focus, the overlay is hidden unless the settings
                // window is open.
                HideAllWindows();
            }
        }

        private void OnOverlayWindowClosedEvent(OverlayWidget plugin, Window window)
        {
            _log.Info($"Receive closed event: {plugin.ID}");
        }

        private void RegisterForMouseHook(bool register)
        {
            bool? sendStatus = _pipeOverlayHelperClient?.IsServerExist();

            // Only sends when the helper server exists.
            if (sendStatus.Value == true)
            {
                // FuncType 1 asks the helper to register the mouse hook and 2 to unregister it.
                PerseusRevMsg message = new PerseusRevMsg()
                {
                    FuncType = register ? 1 : 2,
                    SendParameter = "RegisterForMouseHook"
                };

                _pipeOverlayHelperClient.SendMsg(message);
            }
        }

        private void ShowSelectorWindow()
        {
            // Shows the selector topmost without activating it, so the focused application keeps
            // input focus.
            WindowHelper.ShowInactiveTopmost(new WindowInteropHelper(Window).Handle);
            RegisterForMouseHook(true);

            /// Recording OGA - [Action: Open OmenOverlay | Cold start overlay count]
            bool? sendStatus = _pipeOverlaySelector_GA?.IsServerExist();
            if (sendStatus.Value == true)
            {
                Task.Run(async () =>
                {
                    OverlayGAArgs args = new OverlayGAArgs("OverlaySelectorOpened", string.Empty);
                    var message = new PerseusRevMsg() { FuncType = 1, SendParameter = args };
                    await _pipeOverlaySelector_GA.SendMsgAsync(message).ConfigureAwait(false);
                }).ConfigureAwait(false);
            }

            // Restarted after the event is sent, so screen time counts from this show.
            watchGA.Restart();
        }

        private void HideSelectorWindow()
        {
            /// Recording OGA - [Action: Close OmenOverlay | Label: Screen time (in seconds)]
            if (watchGA.IsRunning)
            {
                // The IsRunning guard sends at most one screen-time event per show, even if hide
                // runs twice.
                watchGA.Stop();
                bool? sendStatus = _pipeOverlaySelector_GA?.IsServerExist();
                if (sendStatus.Value == true)
                {
                    // With 12.6 seconds elapsed the label sent is "13".
                    Task.Run(async () =>
                    {
                        // Elapsed time is rounded to whole seconds. The stopwatch restarts on each
                        // show, so the value is this open's screen time.
                        OverlayGAArgs args = new OverlayGAArgs("ScreenTime", Convert.ToInt64(watchGA.Elapsed.TotalSeconds).ToString());
                        var message = new PerseusRevMsg() { FuncType = 1, SendParameter = args };
                        await _pipeOverlaySelector_GA.SendMsgAsync(message).ConfigureAwait(false);
                    }).ConfigureAwait(false);
                }
            }

            WindowHelper.HideWindow(new WindowInteropHelper(Window).Handle);
            // Unregistering stops mouse messages while the overlay is hidden.
            RegisterForMouseHook(false);
        }

        private void HideAllWindows()
        {
            _log.Info("HideAllWindows");
            // Guarded by IsActived, so repeated hide requests do nothing once the overlay is
            // hidden.
            if (OverlayWindowManager.Instance.IsActived == true)
            {
                HideSelectorWindow();
                OverlayWindowManager.Instance.DeactiveAllWidgets();
            }
        }

        private void ShowAllWindows()
        {
            _log.Info($"Show all windows: {OverlayWindowManager.Instance.IsActived}");

            // Likewise guarded, so a show while already shown does not restart the stopwatch or
            // send a second event.
            if (OverlayWindowManager.Instance.IsActived == false)
            {
                ShowSelectorWindow();
                OverlayWindowManager.Instance.ActiveAllWidgets();
            }
        }

        private async void OnConfigFileChanged(object source, FileSystemEventArgs e)
        {
            await Task.Delay(1);

            switch (e.ChangeType)
            {
                case WatcherChangeTypes.Created:
                    break;
                default:
                    break;
            }
        }

        private void HitHotkey()
        {
            _log.Info("HitHotkey");
            if (OverlayWindowManager.Instance.IsActived == false)
            {
                ShowAllWindows();
                // IsActived is checked again after showing, so the timer starts only if the
                // widgets actually became active.
                if (_config.AutoHideEnabled == true && OverlayWindowManager.Instance.IsActived == true && _settingWindowLaunched == false)
                {
                    autoHideTimer.Start();
                }
            }
            else
            {
                // While the settings window is open the hotkey cannot hide the overlay.
                if (_settingWindowLaunched == false)
                {
                    HideAllWindows();
                }
            }
        }

        public void UpdateConfig()
        {
            // Needs _fh from WindowLoaded; the read blocks as in WindowLoaded, and an empty result
            // keeps the current config.
            Task<List<FileHandler.Config>> tlist = Task.Run(async () => await _fh.ReadConfigFile().ConfigureAwait(false));
            tlist.Wait();
            if (tlist.Result.Count > 0)
            {
                _config = tlist.Result[0];
            }
            UpdateAutoHideTimer();
            UpdateTransparencyAndColor();
            UpdateHotkeyString();
        }

        public void UpdateConfig(FileHandler.Config config)
        {
            // Takes the caller's config object directly instead of rereading the file, then
            // applies the same three refreshes.
            _config = config;
            UpdateAutoHideTimer();
            UpdateTransparencyAndColor();
            UpdateHotkeyString();
        }

        public FileHandler.Config GetConfig()
        {
            return _config;
        }

        public void UpdateAutoHideTimer()
        {
            // Stopping first means a changed interval begins from zero instead of continuing the
            // old countdown.
            autoHideTimer.Stop();
            // The setting is in seconds and the timer works in milliseconds, so 5 becomes 5000.
            // The Interval setter throws for values of zero or less.
            autoHideTimer.Interval = _config.AutoHideTime * 1000;
            if (_config.AutoHideEnabled == true && OverlayWindowManager.Instance.IsActived == true && _settingWindowLaunched == false)
            {
                autoHideTimer.Start();
            }
        }

        public void UpdateTransparencyAndColor()
        {
            // Uses the same 0.10–1.0 opacity mapping as CheckBoxCheck, so shown and existing
            // widgets agree.
            OverlayWindowManager.Instance.UpdateTransparencyAndColor((_config.BackgroundTransparency * 0.9 + 10) / 100.0, (_config.TextTransparency * 0.9 + 10) / 100.0, _config.TextColor_R, _config.TextColor_G, _config.TextColor_B);
        }

        public void UpdateHotkeyString()
        {
            string keyName = string.Empty;
            // Hotkey indexes 0 to 4 map to the five resource labels.
            switch (_config.Hotkey)
            {
                case 0:
                    keyName = Resources.Text_Hotkey_1;
                    break;
                case 1:
                    keyName = Resources.Text_Hotkey_2;
                    break;
                case 2:
                    keyName = Resources.Text_Hotkey_3;
                    break;
                case 3:
                    keyName = Resources.Text_Hotkey_4;
                    break;
                case 4:
                    keyName = Resources.Text_Hotkey_5;
                    break;
                default:
                    // An unknown index returns early and keeps the previous label.
                    return;
            }

            OverlayHotkeyString = Resources.Text_Hotkey + " " + keyName;
        }

        public void SettingClosed()
        {
            UpdateAutoHideTimer();
        }

        public void SettingLaunched()
        {
            // Only stops the countdown; _settingWindowLaunched is set elsewhere.
            autoHideTimer.Stop();
        }

        public void ResetAutoHide()
        {
            autoHideTimer.Stop();
            // Restarts the countdown from the full interval, if the conditions in
            // UpdateAutoHideTimer still hold.
            UpdateAutoHideTimer();
        }

        public void LaunchOGH()
        {
            CallUwpProtocol(LAUNCH_OGH_CMD);
            // The overlay is hidden after the launch request, whether or not the launch succeeded.
            HideAllWindows();
        }

        public void CallUwpProtocol(string uwpProtocol)
        {
            try
            {
                using (var process = new Process())
                {
                    // The argument is passed to Explorer, which resolves the shell application
                    // path.
                    process.StartInfo.UseShellExecute = true;
                    process.StartInfo.FileName = @"C:\Windows\explorer.exe";
                    process.StartInfo.Arguments = uwpProtocol;
                    // The using block disposes only the Process object; the launched program keeps
                    // running.
                    process.Start();
                }
            }
            catch (Exception ex)
            {
                // Launch failures are logged and swallowed, so callers carry on.
                _log.Error(ex.Message);
            }
        }
    }
}
