/*
 * A patch step that writes the configured property values into the target folder's files, then
 * swaps the opencds.properties path parameter in WEB-INF\beans.xml for its fixed form.
 */
using System.IO;

namespace IceUpdaterLib.Patch.MidPatch
{
    public class PatchFilesStep : PatchStep
    {
        private readonly PatchTarget _target;

        public PatchFilesStep(PatchTarget target)
        {
            _target = target;
        }

        public override string StepName => "Patch Configuration Files";

        public override PatchStepResult RunStep(PatchProcess activePatch)
        {
            string folder = activePatch.GetTargetFolder(_target);
            // A blank required property throws InvalidOperationException here, so the process
            // fails at this step.
            PatchLogic.PatchFiles(folder, activePatch.Config);

            // Points ICE at the opencds.properties just written beside beans.xml.
            string beansPath = Path.Combine(folder, @"WEB-INF\beans.xml");
            // A missing beans.xml throws; a file without the parameter is written back unchanged.
            string beansText = File.ReadAllText(beansPath);
            File.WriteAllText(beansPath, beansText.Replace(ConfigFileConstants.OpencdsPropertiesPathParameter, ConfigFileConstants.FixedOpencdsPropertiesPathParameter));

            return PatchStepResult.Success("Configuration files patched");
        }
    }
}
