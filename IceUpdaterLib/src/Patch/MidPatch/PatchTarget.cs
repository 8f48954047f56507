/*
 * Tells updater files apart from ICE application files as a patch target.
 */
namespace IceUpdaterLib.Patch.MidPatch {
    public enum PatchTarget {
        UpdaterFiles,
        IceApplicationFiles
    }
}
