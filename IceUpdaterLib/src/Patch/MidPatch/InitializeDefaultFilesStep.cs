/*
 * A patch step that turns each top-level ".sample" file of the install folder into its working
 * file, never replacing one already present.
 */
using System.IO;

namespace IceUpdaterLib.Patch.MidPatch
{
    public class InitializeDefaultFilesStep : PatchStep
    {
        private const string SampleExtension = ".sample";

        public override string StepName => "Initialize Default Files";

        public override PatchStepResult RunStep(PatchProcess activePatch)
        {
            // Each "X.sample" becomes X, unless X is already there.
            foreach (string samplePath in Directory.EnumerateFiles(activePatch.IceInstallPath, "*" + SampleExtension))
            {
                // Cuts the suffix by length: "app.properties.sample" has 21 characters, and
                // removing 7 leaves "app.properties".
                string filePath = samplePath.Substring(0, samplePath.Length - SampleExtension.Length);
                if (!File.Exists(filePath))
                    File.Copy(samplePath, filePath);
            }

            return PatchStepResult.Success("Default files initialized");
        }
    }
}
