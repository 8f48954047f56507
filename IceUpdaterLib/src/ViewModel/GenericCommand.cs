using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;

namespace IceUpdaterLib.ViewModel
{
    /// <summary>
    /// Adapts delegates to ICommand. Every constructor reduces its arguments to an
    /// Action&lt;object&gt; and a Func&lt;object, bool&gt;. The watching constructors also raise
    /// CanExecuteChanged when a listed property changes.
    /// </summary>
    public class GenericCommand : ICommand
    {
        #region Member Variables

        private Action<object> _action;
        private Func<object, bool> _canExecute;
        /// <summary>
        /// Set only by the watching constructors, which are also the only ones that subscribe the
        /// handler that reads it.
        /// </summary>
        private string[] _watchedParameters;

        #endregion

        #region ICommand Members

        /// <summary>
        /// Raised only from WatchedObject_PropertyChanged, so a command built without a watched
        /// object never tells WPF to re-query CanExecute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // The delegate is called with no null check, so every constructor needs a non-null
            // canExecute.
            return _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _action(parameter);
        }

        private void WatchedObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Names must match exactly, including case. A null or empty PropertyName matches only
            // if that value is itself in the list.
            if (_watchedParameters.Any(x => x == e.PropertyName))
            {
                // Raised through the application dispatcher because the watched property may
                // change on a worker thread while WPF handlers update controls. Invoke blocks the
                // caller until the handlers finish, and it needs Application.Current to exist.
                Application.Current.Dispatcher.Invoke(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of the GenericCommand class
        /// </summary>
        /// <param name="action">The <see cref="Action"/> to invoke when the command is Executed.</param>
        /// <param name="canExecute">A <see cref="Func"/> that takes the parameter passed in on CommandExecuted returns whether the command can be executed</param>
        public GenericCommand(Action<object> action, Func<object, bool> canExecute)
        {
            _action = action;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Creates an instance of the GenericCommand class
        /// </summary>
        /// <param name="action">The <see cref="Action"/> to invoke when the command is Executed.</param>
        /// <param name="canExecute">A <see cref="Func"/> that checks whether the command can be executed</param>
        public GenericCommand(Action action, Func<object, bool> canExecute)
        {
            // The parameterless action ignores the command parameter.
            _action = (x) => action();
            _canExecute = canExecute;
        }

        /// <summary>
        /// Creates an instance of the GenericCommand class
        /// </summary>
        /// <param name="action">The <see cref="Action"/> to invoke when the command is Executed.</param>
        /// <param name="canExecute">A <see cref="Func"/> that checks whether the command can be executed</param>
        public GenericCommand(Action<object> action, Func<bool> canExecute) : this(action, (x) => canExecute())
        { }

        /// <summary>
        /// Creates an instance of the GenericCommand class
        /// </summary>
        /// <param name="action">The <see cref="Action"/> to invoke when the command is Executed.</param>
        /// <param name="canExecute">A <see cref="Func"/> that checks whether the command can be executed</param>
        public GenericCommand(Action action, Func<bool> canExecute) : this((x) => action(), (x) => canExecute())
        { }

        /// <summary>
        /// Creates an instance of the GenericCommand class
        /// </summary>
        /// <param name="action">The <see cref="Action"/> to invoke when the command is Executed.</param>
        /// <param name="canExecute">A <see cref="Func"/> that takes the parameter passed in on CommandExecuted returns whether the command can be executed</param>
        /// <param name="watchedObject">An <see cref="INotifyPropertyChanged"/> that will cause CanExecuteChanged to be raised if one of the watchedObject's watched properties changes</param>
        /// <param name="propertyNames">The names of the properties on the watched object that can determine whether this command can execute</param>
        public GenericCommand(Action<object> action, Func<object, bool> canExecute, INotifyPropertyChanged watchedObject, params string[] propertyNames) : this(action, canExecute)
        {
            // Stored as given. With no names listed, no property change ever raises
            // CanExecuteChanged.
            _watchedParameters = propertyNames;
            // The watched object's event now references this command, which keeps the command
            // reachable for as long as the watched object is.
            watchedObject.PropertyChanged += WatchedObject_PropertyChanged;
        }

        /// <summary>
        /// Creates an instance of the GenericCommand class
        /// </summary>
        /// <param name="action">The <see cref="Action"/> to invoke when the command is Executed.</param>
        /// <param name="canExecute">A <see cref="Func"/> that checks whether the command can be executed</param>
        /// <param name="watchedObject">An <see cref="INotifyPropertyChanged"/> that will cause CanExecuteChanged to be raised if one of the watchedObject's watched properties changes</param>
        /// <param name="propertyNames">The names of the properties on the watched object that can determine whether this command can execute</param>
        public GenericCommand(Action action, Func<object, bool> canExecute, INotifyPropertyChanged watchedObject, params string[] propertyNames) : this((x) => action(), canExecute, watchedObject, propertyNames)
        { }

        /// <summary>
        /// Creates an instance of the GenericCommand class
        /// </summary>
        /// <param name="action">The <see cref="Action"/> to invoke when the command is Executed.</param>
        /// <param name="canExecute">A <see cref="Func"/> that checks whether the command can be executed</param>
        /// <param name="watchedObject">An <see cref="INotifyPropertyChanged"/> that will cause CanExecuteChanged to be raised if one of the watchedObject's watched properties changes</param>
        /// <param name="propertyNames">The names of the properties on the watched object that can determine whether this command can execute</param>
        public GenericCommand(Action<object> action, Func<bool> canExecute, INotifyPropertyChanged watchedObject, params string[] propertyNames) : this(action, (x) => canExecute(), watchedObject, propertyNames)
        { }

        /// <summary>
        /// Creates an instance of the GenericCommand class
        /// </summary>
        /// <param name="action">The <see cref="Action"/> to invoke when the command is Executed.</param>
        /// <param name="canExecute">A <see cref="Func"/> that checks whether the command can be executed</param>
        /// <param name="watchedObject">An <see cref="INotifyPropertyChanged"/> that will cause CanExecuteChanged to be raised if one of the watchedObject's watched properties changes</param>
        /// <param name="propertyNames">The names of the properties on the watched object that can determine whether this command can execute</param>
        public GenericCommand(Action action, Func<bool> canExecute, INotifyPropertyChanged watchedObject, params string[] propertyNames) : this((x) => action(), (x) => canExecute(), watchedObject, propertyNames)
        { }

        #endregion
    }
}
