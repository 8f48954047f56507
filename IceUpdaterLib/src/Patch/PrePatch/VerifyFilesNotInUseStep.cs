/*
 * A pre-patch step that stops an update when any file anywhere under the install is held open,
 * before anything is backed up or deleted; installer mode skips it.
 */
using System.IO;

namespace IceUpdaterLib.Patch.PrePatch
{
    public class VerifyFilesNotInUseStep : PatchStep
    {
        public override string StepName => "Verify Files Not In Use";

        public override PatchStepResult RunStep(PatchProcess activePatch)
        {
            if (activePatch.Mode == PatchProcess.ProcessMode.Installer)
                return PatchStepResult.Success("ICE is not currently installed");

            // A file that can't be opened exclusively is held open, most likely by Tomcat.
            foreach (string filePath in Directory.EnumerateFiles(activePatch.IceInstallPath, "*", SearchOption.AllDirectories))
            {
                try
                {
                    // FileShare.None fails with IOException while any other handle is open; the
                    // empty using closes this one at once.
                    using (File.Open(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
                }
                catch (IOException)
                {
                    // The first locked file ends the step as fatal, and later files go unchecked.
                    return PatchStepResult.FatalResult("The file '" + filePath + "' is in use. Please stop Tomcat before continuing");
                }
            }

            return PatchStepResult.Success("No ICE files are in use");
        }
    }
}
