using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IceUpdaterLib.ViewModel
{
    /// <summary>
    /// A base class for view-models that implements the <see cref="INotifyPropertyChanged"/> interface.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// CallerMemberName fills in the calling member's name when the argument is omitted, so a
        /// property setter can call this without arguments.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
