/*
 * Defines one named step of a patch run and the result it hands back. A step returns a
 * PatchStepResult from one of three factories: fatal, success, or success naming a
 * ContinuationStep to run next.
 */
using IceUpdaterLib.Common;
using IceUpdaterLib.Notification;
using IceUpdaterLib.IceObjects;

namespace IceUpdaterLib.Patch
{
    public abstract class PatchStep
    {
        public abstract string StepName { get; }
        public abstract PatchStepResult RunStep(PatchProcess activePatch);
    }

    /// <summary>
    /// Marks steps that may be handed back through PatchStepResult.Continuation.
    /// </summary>
    public abstract class ContinuationStep : PatchStep
    {
    }


    public class PatchStepResult
    {
        public bool CancelProcess { get; private set; }
        public string ExitMessage { get; private set; }
        public ContinuationStep ContinueWith { get; private set; }

        /// <summary>
        /// The private constructor forces results through the factories, so CancelProcess is true
        /// only for FatalResult and ContinueWith is set only by Continuation.
        /// </summary>
        private PatchStepResult()
        {

        }

        public static PatchStepResult FatalResult(string message)
        {
            return new PatchStepResult()
            {
                CancelProcess = true,
                ExitMessage = message
            };
        }

        public static PatchStepResult Continuation(ContinuationStep nextStep, string message)
        {
            return new PatchStepResult()
            {
                ContinueWith = nextStep,
                ExitMessage = message
            };
        }

        public static PatchStepResult Success(string message)
        {
            return new PatchStepResult()
            {
                ExitMessage = message
            };
        }

    }



}
