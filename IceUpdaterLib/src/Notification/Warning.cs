namespace IceUpdaterLib.Notification
{
    /// <summary>
    /// A warning for the user. When RequiresInput is set, the notifier asks the InputType question
    /// and puts the answer into InputResult.
    /// </summary>
    public class Warning
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public bool RequiresInput { get; set; }
        public InputRequest InputType { get; set; }
        public Response InputResult { get; set; }
    }
}
