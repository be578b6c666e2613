using System.ComponentModel;
using System.Windows.Input;

namespace OMENOverlayLib.Models
{
    /// <summary>
    /// Base of every widget plugin. The selector lists widgets by ID and Category, binds its check
    /// box to IsShown and MenuObjCommand, and puts CreateContent's result into the widget's window.
    /// </summary>
    public abstract class OverlayWidget : INotifyPropertyChanged
    {
        private bool _isShown;

        public event PropertyChangedEventHandler PropertyChanged;

        public abstract string ID { get; }

        public abstract string Category { get; }

        public bool IsShown
        {
            get { return _isShown; }
            set
            {
                if (_isShown != value)
                {
                    _isShown = value;
                    OnPropertyChanged(nameof(IsShown));
                }
            }
        }

        public ICommand MenuObjCommand { get; set; }

        /// <summary>
        /// Returns a new view for the widget's window on each call. It is typed object so this
        /// class holds no WPF type.
        /// </summary>
        public abstract object CreateContent();

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
