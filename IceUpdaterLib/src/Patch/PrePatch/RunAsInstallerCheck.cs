/*
 * Runs when the install folder is missing and decides whether the update becomes a fresh install.
 * The path is first checked with FilePaths.IsPathValid, then the user is asked; agreeing switches
 * the PatchProcess to Installer mode, which CloseTomcatWarningStep reads to skip its prompt.
 */
using IceUpdaterLib.Common;
using IceUpdaterLib.Notification;


namespace IceUpdaterLib.Patch.PrePatch
{
    public class RunAsInstallerCheck : ContinuationStep
    {
        public override string StepName => "Run As Installer Check";

        public override PatchStepResult RunStep(PatchProcess patchProcess)
        {
            string targetPath = patchProcess.IceInstallPath;

            {
                string message;
                if (!FilePaths.IsPathValid(targetPath, out message))
                {
                    return PatchStepResult.FatalResult("The ICE install path is not a legal path:\n" + targetPath + "\n\n" + message);
                }
            }


            var continueCheck = new Warning()
            {
                Title = "Create ICE installation?",
                Message = "ICE does not exist at the target path:\n\n" + targetPath + "\n\nWould you like to install ICE to this path?",
                RequiresInput = true,
                InputType = InputRequest.YesNo
            };
            
            NotificationService.Warn(continueCheck, null);
            // Only an explicit No cancels; any other recorded answer continues as an install.
            if (continueCheck.InputResult == Response.No)
                return PatchStepResult.FatalResult("Installation canceled by user");

            patchProcess.SetMode(PatchProcess.ProcessMode.Installer);
            return PatchStepResult.Success("Running as an installer");
        }
    }
}
