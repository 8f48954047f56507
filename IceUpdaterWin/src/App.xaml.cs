using System.Windows;
using IceUpdaterLib.Debugging;
using IceUpdaterLib.Notification;

namespace IceUpdaterWin
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Set before the main window, whose view model may warn while it starts.
            NotificationService.Notifier = new MessageBoxNotifier();
            DebugHelper.InitializeDebugHandling();
            DebugHelper.RegisterDispatcherExceptionHandler(Dispatcher);

            new MainWindow().Show();
        }
    }
}
