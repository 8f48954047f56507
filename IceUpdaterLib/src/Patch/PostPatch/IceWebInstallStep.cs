/*
 * A patch step that packs the finished install folder into opencds-ice.war in Tomcat's webapps
 * folder, the archive Tomcat deploys once restarted.
 */
using System.IO;

namespace IceUpdaterLib.Patch.PostPatch
{
    public class IceWebInstallStep : PatchStep
    {
        public const string WebArchiveName = "opencds-ice.war";

        public override string StepName => "Install ICE Web Archive";

        public override PatchStepResult RunStep(PatchProcess activePatch)
        {
            string archivePath = Path.Combine(activePatch.PathProvider.GetWebappsPath(), WebArchiveName);
            PatchLogic.CreateWebArchive(activePatch.IceInstallPath, archivePath);
            return PatchStepResult.Success("Wrote the ICE web archive '" + archivePath + "'");
        }
    }
}
