using System;
using System.Globalization;
using System.IO;

namespace IceUpdaterLib.IceObjects {
    /// <summary>
    /// A backup folder. Its date comes from the folder name that DefaultBackupService.CreateBackup
    /// gives, or from the folder's creation time for a folder named otherwise.
    /// </summary>
    public class IceBackup {
        public const string FolderNameFormat = "yyyy-MM-dd_HH.mm.ss";

        public string BackupPath { get; }
        public DateTime BackupDate { get; }

        public IceBackup(string backupPath) {
            BackupPath = backupPath;
            if (DateTime.TryParseExact(Path.GetFileName(backupPath), FolderNameFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                BackupDate = date;
            else
                BackupDate = Directory.GetCreationTime(backupPath);
        }

        public override string ToString() {
            return BackupDate.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
