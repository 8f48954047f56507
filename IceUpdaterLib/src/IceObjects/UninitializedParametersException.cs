/*
 * An exception type with no members of its own, which passes its message to the base Exception.
 */
using System;

namespace IceUpdaterLib.IceObjects
{
    public class UninitializedParametersException : Exception
    {
        public UninitializedParametersException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying exception as the inner cause.
        /// </summary>
        public UninitializedParametersException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
