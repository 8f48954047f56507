using System;

namespace IceUpdaterLib.Patch
{
    /// <summary>
    /// Thrown when a patch step fails. The step's error is the InnerException.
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
