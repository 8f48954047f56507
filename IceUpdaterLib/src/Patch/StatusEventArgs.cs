using System;

namespace IceUpdaterLib.Patch
{
    /// <summary>
    /// Represents data associated with the status-changed event.
    /// </summary>
    public class StatusEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the message protocol associated with this event.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusEventArgs"/> class.
        /// </summary>
        /// <param name="message">The message protocol associated with this event.</param>
        public StatusEventArgs(string message)
        {
            // The private setter means Message is assigned only here, so every handler of one
            // event sees the same text, including null if null was passed.
            Message = message;
        }
    }
}
