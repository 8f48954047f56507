/*
 * Asks the user to confirm Tomcat is stopped before files change, skipping the question when the
 * run is a fresh install.
 */
using IceUpdaterLib.Notification;

namespace IceUpdaterLib.Patch.PrePatch
{
    public class CloseTomcatWarningStep : PatchStep
    {
        public override string StepName => "Close Tomcat Reminder";

        public override PatchStepResult RunStep(PatchProcess activePatch)
        {

            if (activePatch.Mode == PatchProcess.ProcessMode.Installer)
                return PatchStepResult.Success("ICE is not currently installed");

            var warning = new Warning()
            {

                Title = "Reminder",
                Message = "Tomcat must be stopped before applying any updates to ICE.\n\nHas Tomcat been stopped?",
                InputType = InputRequest.YesNo,
                RequiresInput = true
            };
            NotificationService.Warn(warning, null);

            // The answer is read right after Warn returns; anything but an explicit Yes, including
            // no recorded answer, cancels the run.
            if (warning.InputResult != Response.Yes)
                return PatchStepResult.FatalResult("Please stop Tomcat before continuing");

            return PatchStepResult.Success("Affirmed Tomcat is not running");
        }
    }
}
