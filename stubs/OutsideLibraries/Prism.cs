// Stand-in for the Prism library (not served by the package registry): only the members that
// the view models call.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Prism.Mvvm
{
    /// <summary>
    /// Stand-in for Prism's BindableBase: stores a property value and raises PropertyChanged.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
            {
                return false;
            }
            storage = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}

namespace Prism.Commands
{
    /// <summary>
    /// Stand-in for Prism's DelegateCommand&lt;T&gt;: Execute runs the action with the parameter.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            _executeMethod = executeMethod;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _executeMethod((T)parameter);
        }
    }

    /// <summary>
    /// Stand-in for Prism's parameterless DelegateCommand.
    /// </summary>
    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action executeMethod) : base(parameter => executeMethod())
        {
        }
    }
}

namespace Prism.Events
{
    /// <summary>
    /// Stand-in for Prism's event aggregator; the view models only store it.
    /// </summary>
    public interface IEventAggregator
    {
    }

    /// <summary>
    /// The one event aggregator that the start creates.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
    }
}

namespace Prism.Ioc
{
    /// <summary>
    /// Stand-in for Prism's container extension; the view models only store it.
    /// </summary>
    public interface IContainerExtension
    {
    }

    /// <summary>
    /// The one container that the start creates.
    /// </summary>
    public class ContainerExtension : IContainerExtension
    {
    }
}

namespace Prism.Regions
{
    /// <summary>
    /// Stand-in for Prism's region manager; the view models only store it.
    /// </summary>
    public interface IRegionManager
    {
    }

    /// <summary>
    /// The one region manager that the start creates.
    /// </summary>
    public class RegionManager : IRegionManager
    {
    }
}
