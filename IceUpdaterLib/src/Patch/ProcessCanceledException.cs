/*
 * Exception type that carries only a message, with no extra state.
 */
using System;

namespace IceUpdaterLib.Patch
{
    public class ProcessCanceledException : Exception
    {

        public ProcessCanceledException(string message)
            : base(message)
        {

        }
    }
}
