namespace IceUpdaterLib.Notification
{
    /// <summary>
    /// Hands every notification to the INotifier that the program sets at its start.
    /// </summary>
    public static class NotificationService
    {
        public static INotifier Notifier { get; set; }

        /// <summary>
        /// The owner window is not passed on; the notifier shows the warning over the program.
        /// It is an object so that no WPF type stands in this signature.
        /// </summary>
        public static void Warn(Warning warning, object owner = null)
        {
            Notifier.Warn(warning);
        }

        public static void Notify(string message)
        {
            Notifier.Notify(message);
        }

        public static void NotifyOfError(string message)
        {
            Notifier.NotifyOfError(message);
        }
    }
}
