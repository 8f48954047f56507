/*
 * Implements INotifier with WPF message boxes: messages and errors get an OK box, a warning
 * needing input gets Yes/No or OK/Cancel and stores the pressed button in the warning, and a fatal
 * error also shuts the application down.
 */
using System;
using System.Windows;
using IceUpdaterLib.Common;
using IceUpdaterLib.Notification;

namespace IceUpdaterWin
{
    /// <summary>
    /// Shows every notification in a message box. Patch steps call it from a worker thread, where
    /// a message box shows without an owner.
    /// </summary>
    public class MessageBoxNotifier : INotifier
    {
        public void ApplicationFatalError(string message, string title = null, Exception ex = null)
        {
            if (ex != null) message += "\n\n" + ex.ExpandExceptionText();
            MessageBox.Show(message, title ?? "Fatal Error", MessageBoxButton.OK, MessageBoxImage.Error);
            // Invoke marshals Shutdown onto the application's UI thread, since a caller may be on
            // a worker thread; the modal box has already closed by then.
            Application.Current.Dispatcher.Invoke(() => Application.Current.Shutdown());
        }

        public void NotifyOfError(string message, string title = null)
        {
            MessageBox.Show(message, title ?? "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void Warn(Warning warning)
        {
            if (!warning.RequiresInput)
            {
                MessageBox.Show(warning.Message, warning.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Any input type other than YesNo gets OK and Cancel.
            var buttons = warning.InputType == InputRequest.YesNo ? MessageBoxButton.YesNo : MessageBoxButton.OKCancel;
            switch (MessageBox.Show(warning.Message, warning.Title, buttons, MessageBoxImage.Warning))
            {
                case MessageBoxResult.Yes: warning.InputResult = Response.Yes; break;
                case MessageBoxResult.No: warning.InputResult = Response.No; break;
                case MessageBoxResult.OK: warning.InputResult = Response.Ok; break;
                // Cancel, and any other result, becomes Response.Cancel.
                default: warning.InputResult = Response.Cancel; break;
            }
        }

        public void Notify(string message, string title = null)
        {
            MessageBox.Show(message, title ?? "Information", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
