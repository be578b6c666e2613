using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using OMENOverlayLib.Models;

namespace OMENOverlay.Utilities
{
    /// <summary>
    /// Owns the widget windows: opens and closes them, shows and hides them all together with the
    /// selector, and applies the configured transparency and text colour to each.
    /// </summary>
    public class OverlayWindowManager
    {
        public static OverlayWindowManager Instance { get; } = new OverlayWindowManager();

        private readonly Dictionary<OverlayWidget, Window> _windows = new Dictionary<OverlayWidget, Window>();

        private OverlayWindowManager()
        {
        }

        public event Action<OverlayWidget, Window> OverlayWindowClosed;

        /// <summary>
        /// True while the overlay is shown; false at start.
        /// </summary>
        public bool IsActived { get; private set; }

        public void ShowWidget(OverlayWidget widget, double backgroundOpacity, double textOpacity, int r, int g, int b)
        {
            var window = new Window
            {
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Topmost = true,
                ShowInTaskbar = false,
                ShowActivated = false,
                SizeToContent = SizeToContent.WidthAndHeight,
                Content = widget.CreateContent()
            };
            window.Closed += (sender, e) =>
            {
                _windows.Remove(widget);
                OverlayWindowClosed?.Invoke(widget, window);
            };
            _windows.Add(widget, window);
            UpdateTransparencyAndColor(backgroundOpacity, textOpacity, r, g, b);
            window.Show();
        }

        public void CloseWidget(OverlayWidget widget)
        {
            if (_windows.TryGetValue(widget, out Window window))
            {
                window.Close();
            }
        }

        public void ActiveAllWidgets()
        {
            IsActived = true;
            foreach (var window in _windows.Values)
            {
                WindowHelper.ShowInactiveTopmost(new WindowInteropHelper(window).Handle);
            }
        }

        public void DeactiveAllWidgets()
        {
            IsActived = false;
            foreach (var window in _windows.Values)
            {
                WindowHelper.HideWindow(new WindowInteropHelper(window).Handle);
            }
        }

        public bool IsClickInWidget(int x, int y)
        {
            return _windows.Values.Any(window =>
            {
                WindowHelper.RECT rect = WindowHelper.GetWindowRect(new WindowInteropHelper(window).Handle);
                return x >= rect.Left && x <= rect.Right && y >= rect.Top && y <= rect.Bottom;
            });
        }

        /// <summary>
        /// Applies to every open widget window; ShowWidget applies it to the window it opens. The
        /// content's text inherits the window's Foreground.
        /// </summary>
        public void UpdateTransparencyAndColor(double backgroundOpacity, double textOpacity, int r, int g, int b)
        {
            var background = new SolidColorBrush(Colors.Black) { Opacity = backgroundOpacity };
            var foreground = new SolidColorBrush(Color.FromRgb((byte)r, (byte)g, (byte)b)) { Opacity = textOpacity };
            foreach (var window in _windows.Values)
            {
                window.Background = background;
                window.Foreground = foreground;
            }
        }
    }
}
