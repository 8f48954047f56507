/*
 * Makes sure the folder at FilePaths.BackupDirectoryPath exists before patching, creating it when
 * absent.
 */
using IceUpdaterLib.Common;
using System;
using System.IO;

namespace IceUpdaterLib.Patch.PrePatch
{
    public class BackupDirectoryValidation : PatchStep
    {
        public override string StepName => "Backup Directory Validation";

        public override PatchStepResult RunStep(PatchProcess activePatch)
        {
            string backupDirPath = FilePaths.BackupDirectoryPath;
            if (!Directory.Exists(backupDirPath))
            {
                // A creation failure, such as a bad path or denied access, becomes a fatal result
                // carrying the exception message instead of escaping the step.
                try
                {
                    Directory.CreateDirectory(backupDirPath);
                    return PatchStepResult.Success("Created backup directory at path " + backupDirPath);
                }
                catch (Exception ex)
                {
                    return PatchStepResult.FatalResult("Error creating backup directory: " + ex.Message);
                }
            }

            return PatchStepResult.Success("Backup directory exists");

        }
    }
}
