using System;

namespace IceUpdaterLib.Patch
{
    /// <summary>
    /// This exception is thrown when a new process could not be started.
    /// </summary>
    public class ProcessFailedException : Exception
    {
        /// <summary>
        /// The only constructor. It needs a message, and it keeps the underlying cause as
        /// InnerException.
        /// </summary>
        public ProcessFailedException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
