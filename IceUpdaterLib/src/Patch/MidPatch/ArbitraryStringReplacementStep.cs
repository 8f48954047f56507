/*
 * A patch step that applies string replacements to the folder its target names, taking them from a
 * Replacements folder beside the updater's ICE folder; when that folder is absent it succeeds with
 * a note.
 */
using System.IO;

namespace IceUpdaterLib.Patch.MidPatch
{
    public class ArbitraryStringReplacementStep : PatchStep
    {
        public const string ReplacementsFolderName = "Replacements";

        private readonly PatchTarget _target;

        public ArbitraryStringReplacementStep(PatchTarget target)
        {
            _target = target;
        }

        public override string StepName => "Arbitrary String Replacement";

        public override PatchStepResult RunStep(PatchProcess activePatch)
        {
            // The replacements stand beside the updater's ICE folder.
            string replaceRoot = Path.Combine(Path.GetDirectoryName(activePatch.Updater.UpdaterIceFolderPath), ReplacementsFolderName);
            if (!Directory.Exists(replaceRoot))
                return PatchStepResult.Success("The updater has no string replacements");

            // Problems throw out of the step instead of returning a failed result: RuleTests show
            // a missing target, .out file or .in text each throwing.
            PatchLogic.PerformArbitraryStringReplacement(replaceRoot, activePatch.GetTargetFolder(_target));
            return PatchStepResult.Success("String replacements applied");
        }
    }
}
