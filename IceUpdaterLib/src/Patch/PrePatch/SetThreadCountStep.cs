/*
 * Fills a blank km.threads for opencds.properties with the processor count, e.g. 8 logical
 * processors give "8"; an existing value is kept.
 */
using System;
using System.Linq;

namespace IceUpdaterLib.Patch.PrePatch
{
    public class SetThreadCountStep : PatchStep
    {
        public override string StepName => "Set Thread Count Parameter";

        public override PatchStepResult RunStep(PatchProcess activePatch)
        {
            var opencdsPropertiesDefinition = activePatch.Config.FileDefinitions
                .FirstOrDefault((x)=>x.RelativePath == PatchLogic.IcePropertiesFile);

            if (opencdsPropertiesDefinition == null)
                return PatchStepResult.FatalResult("Cannot locate the " + PatchLogic.IcePropertiesFile + " file definition in the IceConfig object");

            var threadCount = opencdsPropertiesDefinition.IceProperties
                .FirstOrDefault((x) => x.Name == "km.threads");
            if (threadCount == null)
                return PatchStepResult.FatalResult("The km.threads parameter could not be found in the " + PatchLogic.IcePropertiesFile + " parameter file definition");

            // The value is set on the shared config object, so a later PatchFiles on it writes the
            // number instead of skipping or rejecting a blank value.
            if (string.IsNullOrWhiteSpace(threadCount.Value))
                threadCount.Value = string.Format("{0}", Environment.ProcessorCount);


            return PatchStepResult.Success("Thread count is set");
        }
    }
}
