/*
 * The closing patch step: tells the user through NotificationService that ICE was installed or
 * updated and that Tomcat needs a restart, and returns the same verb.
 */
using IceUpdaterLib.Notification;

namespace IceUpdaterLib.Patch.PostPatch
{
    public class NotifyOfSuccessStep : PatchStep
    {
        public override string StepName => "Notify Of Success";

        public override PatchStepResult RunStep(PatchProcess activePatch)
        {
            string action = activePatch.Mode == PatchProcess.ProcessMode.Installer ? "installed" : "updated";
            NotificationService.Notify("ICE was " + action + " successfully\n\nTomcat must be restarted for ICE to become available");
            return PatchStepResult.Success("ICE was " + action);
        }
    }
}
