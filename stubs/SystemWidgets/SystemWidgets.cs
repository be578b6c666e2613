// Stand-in for the outside widget plugins: two "System" widgets that compute what they show.
using System;
using System.Timers;
using System.Windows.Controls;
using System.Windows.Data;
using OMENOverlayLib.Models;

namespace SystemWidgets
{
    /// <summary>
    /// A widget that shows one line of text, recomputed each second while its window is open.
    /// </summary>
    public abstract class TextWidget : OverlayWidget
    {
        private readonly Timer _timer = new Timer(1000);

        protected TextWidget()
        {
            _timer.Elapsed += (sender, e) => OnPropertyChanged(nameof(Text));
        }

        public override string Category => "System";

        public abstract string Text { get; }

        public override object CreateContent()
        {
            _timer.Start();
            var textBlock = new TextBlock { DataContext = this, FontSize = 24, Margin = new System.Windows.Thickness(12, 6, 12, 6) };
            textBlock.SetBinding(TextBlock.TextProperty, new Binding(nameof(Text)));
            return textBlock;
        }
    }

    /// <summary>
    /// The time of day.
    /// </summary>
    public class ClockWidget : TextWidget
    {
        public override string ID => "Clock";

        public override string Text => DateTime.Now.ToString("HH:mm:ss");
    }

    /// <summary>
    /// The time since the machine started.
    /// </summary>
    public class UptimeWidget : TextWidget
    {
        public override string ID => "Uptime";

        public override string Text => TimeSpan.FromMilliseconds((uint)Environment.TickCount).ToString(@"d\.hh\:mm\:ss");
    }
}
