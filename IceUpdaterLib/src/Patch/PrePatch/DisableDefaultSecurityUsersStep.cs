/*
 * Turns off the default users in the updater's own sec.xml.sample by rewriting each enabled flag
 * to false in place, before anything is copied.
 */
using System;
using System.IO;
using System.Linq;

namespace IceUpdaterLib.Patch.PrePatch
{
    public class DisableDefaultSecurityUsersStep : PatchStep
    {
        public override string StepName => "Disable Default Security Users";

        private const string EnabledUserIdentifier = "<enabled>true</enabled>";
        private const string DisabledUserIdentifier = "<enabled>false</enabled>";

        public override PatchStepResult RunStep(PatchProcess activePatch)
        {
            string sourceFilePath = Path.Combine(activePatch.Updater.UpdaterIceFolderPath, "sec.xml.sample");
            if (!File.Exists(sourceFilePath))
                return PatchStepResult.FatalResult("Cannot locate file '" + sourceFilePath + "'");

            string sourceFileText = File.ReadAllText(sourceFilePath);
            // Matching is on the exact text <enabled>true</enabled>, so spacing or case variants
            // are left unchanged; a second run finds nothing and reports the users as already
            // disabled.
            if (!sourceFileText.Contains(EnabledUserIdentifier))
                return PatchStepResult.Success("Default security users were already disabled.");

            sourceFileText = sourceFileText.Replace(EnabledUserIdentifier, DisabledUserIdentifier);
            File.WriteAllText(sourceFilePath, sourceFileText);

            return PatchStepResult.Success("Default security users have been disabled");


        }
    }
}
