/*
 * Checks that the updater's WEB-INF\beans.xml exists and mentions the opencds.properties path
 * parameter, so a package without that setting is rejected before any files are changed.
 */
using System;
using System.IO;
using System.Linq;

namespace IceUpdaterLib.Patch.PrePatch
{
    public class ConfigFileContentsPreCheckStep : PatchStep
    {
        public override string StepName => "Check Config File Contents";

        public override PatchStepResult RunStep(PatchProcess activePatch)
        {

            string configFilePath = Path.Combine(activePatch.Updater.UpdaterIceFolderPath, @"WEB-INF\beans.xml");
            if (!File.Exists(configFilePath))
                return PatchStepResult.FatalResult("The necessary configuration file 'WEB-INF\\beans.xml' could not be located in the ICE files.");

            string xmlContents = File.ReadAllText(configFilePath);
            // A plain substring test on the raw text; where the parameter appears or its XML
            // context is not checked.
            if (!xmlContents.Contains(ConfigFileConstants.OpencdsPropertiesPathParameter))
                return PatchStepResult.FatalResult("The configuration file 'WEB-INF\\beans.xml' does not contain the expected opencds.properties parameter value");

            return PatchStepResult.Success("Configuration files contain expected parameter values");

        }
    }
}
