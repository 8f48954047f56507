/*
 * Exception for a configuration file that cannot be found, with a default message or a wrapped
 * underlying cause.
 */
using System;

namespace IceUpdaterLib.Common
{
    public class ConfigMissingException : Exception
    {
        public ConfigMissingException(string message = "The configuration file could not be located") : base(message)
        {

        }

        /// <summary>
        /// Unlike the other constructor, the message has no default here.
        /// </summary>
        public ConfigMissingException(string message, Exception innerException) : base(message, innerException)
        {
            
        }
    }
}
