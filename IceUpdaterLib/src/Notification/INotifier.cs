/*
 * Declares how the library reports fatal errors, errors, warnings and plain messages to the user.
 * It also has enums for Yes/No and OK/Cancel choices and for the answer given, including an empty
 * result.
 */
using System;

namespace IceUpdaterLib.Notification
{
    public interface INotifier
    {
        void ApplicationFatalError(string message, string title = null, Exception ex = null);
        void NotifyOfError(string message, string title = null);
        void Warn(Warning warning);
        void Notify(string message, string title = null);

    }

    public enum Response
	{
		NullResult,
		Yes,
		No,
		Ok,
		Cancel
	}

    public enum InputRequest
	{
		YesNo,
		OkCancel
	}	
}
