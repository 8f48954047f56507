/*
 * Lists, creates and restores full copies of an installation folder. FromBackupsDirectory wraps
 * each top-level subfolder of a directory as an IceBackup and returns them in descending
 * BackupDate order. CreateBackup makes a folder named from the current local time under
 * FilePaths.BackupDirectoryPath and copies the source into it. RestoreBackup deletes the target
 * folder and copies the backup's contents back in its place.
 */
using IceUpdaterLib.IceObjects;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IceUpdaterLib.Backup {
    public class DefaultBackupService : IBackupService {
        public IEnumerable<IceBackup> FromBackupsDirectory(string backupsDirectory) {
            var directoryInfo = new DirectoryInfo(backupsDirectory);
            var dirQuery = directoryInfo.EnumerateDirectories("*", SearchOption.TopDirectoryOnly);
            var backupQuery = dirQuery.Select(x => new IceBackup(x.FullName));
            // The query is deferred, so the directory is read only when the caller enumerates the
            // result, and again on each new enumeration.
            return backupQuery.OrderByDescending(x => x.BackupDate);
        }

        public IceBackup CreateBackup(string pathToIce) {
            if (!Directory.Exists(pathToIce)) throw new DirectoryNotFoundException("Cannot create backup: source folder does not exist '" + pathToIce + "'");

            var backupLocation = Common.FilePaths.BackupDirectoryPath;

            // The folder name is the current local time formatted with IceBackup.FolderNameFormat.
            var backupPath = Path.Combine(backupLocation, System.DateTime.Now.ToString(IceBackup.FolderNameFormat));

            Directory.CreateDirectory(backupPath);

            var backup = new IceBackup(backupPath);

            PerformBackup(pathToIce, backupPath);

            return backup;
        }

        void PerformBackup(string source, string target) {
            Patch.PatchLogic.CopyDirectoryContents(source, target);
        }

        public void RestoreBackup(IceBackup backup, string pathToIce) {
            // The target is deleted before copying, so after a restore it holds only the files
            // found in the backup.
            if (Directory.Exists(pathToIce)) Directory.Delete(pathToIce, true);
            Patch.PatchLogic.CopyDirectoryContents(backup.BackupPath, pathToIce);
        }
    }

    public interface IBackupService {
        IEnumerable<IceBackup> FromBackupsDirectory(string backupsDirectory);
        IceBackup CreateBackup(string pathToIce);
        void RestoreBackup(IceBackup backup, string pathToIce);
    }
}
