/*
 * View model for a WPF window that installs, updates or restores an ICE deployment under a Tomcat
 * directory. It keeps the UI state and exposes commands that run the long work on the thread pool
 * and then report back through the dispatcher. The constructor makes sure a config file exists,
 * loads backups and updaters, checks the environment, and flags whether a Tomcat path must be
 * chosen. SetInstalledIceVersionString turns the version file under the install path into the
 * Install or Update labels. It runs again after every config change, path change, patch or
 * restore.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using IceUpdaterLib.ViewModel;
using IceUpdaterLib.IceObjects;
using System.Collections.ObjectModel;
using IceUpdaterLib.Tomcat;
using IceUpdaterLib.Common;
using IceUpdaterLib.Backup;
using System.Windows;
using IceUpdaterLib.Extensions;
using System.Windows.Threading;
using IceUpdaterLib.Patch;
using IceUpdaterLib.Notification;
using System.IO;

namespace IceUpdaterWin.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Apart from being shown, this exact text serves as the not-installed flag that
        /// RestoreBackupCommand's can-execute check compares against.
        /// </summary>
        private const string NOT_INSTALLED_LABEL = "Not Installed";

        private readonly IConfigTextProvider ConfigTextProvider;
        private readonly ITomcatPathProvider PathProvider;
        private readonly ITomcatPathRequester PathRequester;
        private readonly IBackupService BackupService;

        /// <summary>
        /// Supplies concrete default implementations and passes them to the injecting constructor.
        /// </summary>
        public MainViewModel() : this(
            new IceUpdaterLib.Tomcat.ConfigFileTomcatPathProvider(),
            new IceUpdaterLib.Tomcat.TomcatPathDialogRequester(),
            new FileConfigProvider(),
            new DefaultBackupService())
        { }

        public MainViewModel(
            ITomcatPathProvider pathProvider,
            ITomcatPathRequester pathRequester,
            IConfigTextProvider configTextProvider,
            IBackupService backupService)
        {
            PathProvider = pathProvider;
            PathRequester = pathRequester;
            ConfigTextProvider = configTextProvider;
            BackupService = backupService;

            // The config file must exist before IceConfig is built from ConfigTextProvider.
            if(!File.Exists(FilePaths.ConfigPath))
            {
                // If there is no ice.config, bootstrap it from the definitions file.
                FilePaths.BootstrapConfigFromDefinitionsFile();
            }

            // Also creates the backup directory if it is missing.
            RefreshBackupsList();

            // The Config setter calls SetInstalledIceVersionString, which needs PathProvider, so
            // PathProvider must already be assigned.
            Config = new IceConfig(ConfigTextProvider, PathProvider);

            // Must run before AssertEnvironmentSanity, because the AvailableUpdaters setter is
            // what sets SelectedUpdater.
            PopulateAvailableUpdaters();

            Initialization.AssertEnvironmentSanity(Config, SelectedUpdater, PathProvider);

            // When the stored Tomcat path does not exist, the view is asked to show path
            // selection. SetTomcatPathFromUserSelection clears this flag.
            PathSelectRequired = !Directory.Exists(PathProvider.GetTomcatPath());
        }

        private bool _UiEnabled = true;
        /// <summary>
        /// Computed on every read and has no setter, so a path change must raise its change
        /// notification by hand.
        /// </summary>
        public string CurrentTomcatPath => PathProvider?.GetTomcatPath();
        /// <summary>
        /// These defaults match the not-installed state until SetInstalledIceVersionString runs.
        /// </summary>
        private string _ExecuteButtonText = "Install Selected ICE Version";
        private string _InstallOrUpdate = "Install";

        private IceConfig _config;
        public IceConfig Config
        {
            get { return _config; }
            set
            {
                _config = value;
                NotifyPropertyChanged(nameof(Config));
                SetInstalledIceVersionString();
            }
        }

        private void PopulateAvailableUpdaters()
        {
            AvailableUpdaters = PatchLogic.GetUpdatersInPath(FilePaths.UpdatersPath).ToObservable();
        }

        private ObservableCollection<IceVersion> _AvailableUpdaters;
        public ObservableCollection<IceVersion> AvailableUpdaters
        {
            get
            {
                // Lazy fill on first read. The setter it goes through also replaces
                // SelectedUpdater.
                if (_AvailableUpdaters == null) PopulateAvailableUpdaters();

                return _AvailableUpdaters;
            }
            set
            {
                // Sorted by IceVersion's own order, highest first. The first entry becomes the
                // default selection. A null or empty list leaves the selection null.
                _AvailableUpdaters = value?
                    .OrderByDescending(x => x)
                    .ToObservable();

                NotifyPropertyChanged(nameof(AvailableUpdaters));

                // Every new list overwrites the user's current selection with its first (highest)
                // entry.
                SelectedUpdater = _AvailableUpdaters?.FirstOrDefault();
            }
        }

        private string _StatusMessage;
        public string StatusMessage
        {
            get { return _StatusMessage; }
            set
            {
                _StatusMessage = value;
                NotifyPropertyChanged(nameof(StatusMessage));
            }
        }

        public bool UiEnabled
        {
            get { return _UiEnabled; }
            set
            {
                _UiEnabled = value;
                NotifyPropertyChanged(nameof(UiEnabled));
            }
        }

        private IceVersion _SelectedUpdater;
        public IceVersion SelectedUpdater
        {
            get { return _SelectedUpdater; }
            set
            {
                _SelectedUpdater = value;
                NotifyPropertyChanged(nameof(SelectedUpdater));
            }
        }

        private ObservableCollection<IceBackup> _AvailableBackups;
        public ObservableCollection<IceBackup> AvailableBackups
        {
            get { return _AvailableBackups; }
            set
            {
                _AvailableBackups = value;
                NotifyPropertyChanged(nameof(AvailableBackups));
            }
        }

        private string _ErrorMessage;
        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set
            {
                _ErrorMessage = value;
                NotifyPropertyChanged(nameof(ErrorMessage));
            }
        }

        private IceBackup _SelectedBackup;
        public IceBackup SelectedBackup
        {
            get { return _SelectedBackup; }
            set
            {
                _SelectedBackup = value;
                NotifyPropertyChanged(nameof(SelectedBackup));
            }
        }

        private string _InstalledIceVersion;
        public string InstalledIceVersion
        {
            get { return _InstalledIceVersion; }
            set
            {
                _InstalledIceVersion = value;
                NotifyPropertyChanged(nameof(InstalledIceVersion));
            }
        }

        private bool _UiDisabled;
        public bool UiDisabled
        {
            get { return _UiDisabled; }
            set
            {
                _UiDisabled = value;
                NotifyPropertyChanged(nameof(UiDisabled));
            }
        }

        public string ExecuteButtonText
        {
            get { return _ExecuteButtonText; }
            set
            {
                _ExecuteButtonText = value;
                NotifyPropertyChanged(nameof(ExecuteButtonText));
            }
        }

        public string InstallOrUpdate
        {
            get { return _InstallOrUpdate; }
            set
            {
                _InstallOrUpdate = value;
                NotifyPropertyChanged(nameof(InstallOrUpdate));
            }
        }

        private bool _PathSelectRequired = false;
        public bool PathSelectRequired
        {
            get { return _PathSelectRequired; }
            set
            {
                _PathSelectRequired = value;
                NotifyPropertyChanged(nameof(PathSelectRequired));
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the action synchronously on the UI thread, so the calling worker
        /// thread waits until the action finishes.
        /// </summary>
        private void DispatcherInvoke(Action action)
        {
            Application.Current.Dispatcher.Invoke(action);
        }

        private void SetInstalledIceVersionString()
        {
            string installPath = PathProvider.GetIceInstallPath();

            // When there is no install path this stays null, and File.Exists(null) returns false,
            // so the Not Installed branch is taken.
            string historyFilePath = null;

            if (installPath != null) historyFilePath = System.IO.Path.Combine(installPath, IceVersion.IceVersionFileName);

            if (!File.Exists(historyFilePath))
            {
                InstalledIceVersion = NOT_INSTALLED_LABEL;
                ExecuteButtonText = "Install Selected ICE Version";
                InstallOrUpdate = "Install";
            }
            else
            {
                // A version file means ICE is present, so the labels switch to the Update wording.
                InstalledIceVersion = IceVersion.FromFile(historyFilePath).VersionNumberString;
                ExecuteButtonText = "Update to Selected ICE Version";
                InstallOrUpdate = "Update";
            }
        }

        /// <summary>
        /// A new command is built on every read. It receives this view model and the names of the
        /// three properties its predicate reads. Restoring is only offered once an installed
        /// version has been detected.
        /// </summary>
        public ICommand RestoreBackupCommand => new GenericCommand(
            RestoreSelectedBackup,
            () => SelectedBackup != null && Config != null && InstalledIceVersion != NOT_INSTALLED_LABEL,
            this,
            new[] { nameof(SelectedBackup), nameof(Config), nameof(InstalledIceVersion) });

        private void RestoreSelectedBackup()
        {
            // Read only for the warning text. The worker fetches the install path again when it
            // runs.
            var iceInstallPath = PathProvider.GetIceInstallPath();

            var warning = new Warning()
            {
                RequiresInput = true,
                Title = "Files Will Be Overwritten",
                Message = $"This will remove all files in '{iceInstallPath}' and replace them with files from '{SelectedBackup.BackupPath}'\n\nContinue?",
                InputType = InputRequest.YesNo
            };

            // InputResult is read right after Warn returns. Any answer other than Yes stops here,
            // before the UI is disabled.
            NotificationService.Warn(warning);

            if (warning.InputResult != Response.Yes) return;

            UiEnabled = false;
            StatusMessage = "Restoring backup...";

            // The restore runs off the UI thread. SelectedBackup is read at the moment the task
            // executes.
            Task.Run(() =>
                {
                    BackupService.RestoreBackup(SelectedBackup, PathProvider.GetIceInstallPath());
                }
            ).ContinueWith(x =>
                {
                    // ContinueWith runs on both success and failure. x.Exception is non-null only
                    // when the restore threw.
                    DispatcherInvoke(() =>
                        {
                            try
                            {
                                // Set before the outcome is checked, so it shows after a failure
                                // as well.
                                StatusMessage = "Completed";
                                if (x.Exception != null)
                                    NotificationService.NotifyOfError("Error occurred while processing update/install: " + Utils.ExpandExceptionText(x.Exception));
                                else
                                    NotificationService.Notify("Backup Restored Successfully\n\nTomcat must be restarted for ICE to become available");

                                // A restore can replace the version file, so the installed version
                                // and button labels are read again.
                                SetInstalledIceVersionString();
                            }
                            finally
                            {
                                // Sits in finally so the UI is re-enabled even if a notification
                                // or the label refresh throws.
                                UiEnabled = true;
                            }
                        }
                    );
                }
            );
        }

        /// <summary>
        /// Executable only when a config is loaded and an updater is selected. With no updaters in
        /// FilePaths.UpdatersPath, SelectedUpdater stays null and this stays disabled.
        /// </summary>
        public ICommand ExecuteCommand => new GenericCommand(
            Execute,
            () => Config != null && SelectedUpdater != null,
            this,
            new[] { nameof(Config), nameof(SelectedUpdater) });

        private void Execute()
        {
            UiEnabled = false;

            // Check to make sure Config is still correct.
            Config.ReloadFromSource();

            Task.Run(() =>
                {
                    // Created and run on the worker thread, which is why the NewStatus handler
                    // marshals to the dispatcher.
                    PatchProcess process = new PatchProcess(SelectedUpdater, Config, PathProvider, BackupService);

                    process.NewStatus += PatchProcess_NewStatus;
                    process.ApplyPatch();
                }
            ).ContinueWith(x =>
                {
                    DispatcherInvoke(() =>
                        {
                            try
                            {
                                // Going first means a fresh install turns the Not Installed label
                                // into a version, which lets the restore command become available.
                                SetInstalledIceVersionString();

                                if (x.Exception != null) NotificationService.NotifyOfError("Failed:\n\n" + Utils.ExpandExceptionText(x.Exception));

                                // PatchProcess receives BackupService, so the list is read again
                                // to include any backup written during the patch.
                                RefreshBackupsList();
                            }
                            finally
                            {
                                UiEnabled = true;
                            }
                        }
                    );
                }
            );
        }

        /// <summary>
        /// The event may arrive on the worker thread, so the bound StatusMessage is set through the
        /// dispatcher.
        /// </summary>
        private void PatchProcess_NewStatus(object sender, StatusEventArgs e)
        {
            DispatcherInvoke(() =>
                {
                    StatusMessage = e.Message;
                }
            );
        }

        /// <summary>
        /// Always executable. The command parameter is expected to be the owning window.
        /// </summary>
        public ICommand SelectTomcatPathCommand => new GenericCommand(SetTomcatPathFromUserSelection, () => true);

        private void SetTomcatPathFromUserSelection(Object parameter)
        {
            string newPath;

            // A parameter that is not a Window is passed as null. When this returns false, nothing
            // is changed.
            if (PathRequester.GetPathFromUser(parameter as Window, out newPath))
            {
                // The path is stored first, because both the notification and the version refresh
                // read it back from PathProvider.
                PathProvider.SetTomcatPath(newPath);
                NotifyPropertyChanged(nameof(CurrentTomcatPath));
                SetInstalledIceVersionString();
                PathSelectRequired = false;
            }
        }

        private void RefreshBackupsList()
        {
            var backupPath = FilePaths.BackupDirectoryPath;
            // Creating the directory up front means FromBackupsDirectory always gets an existing
            // path. On first run the directory is new and empty.
            if (!Directory.Exists(backupPath)) Directory.CreateDirectory(backupPath);

            AvailableBackups = BackupService.FromBackupsDirectory(backupPath).ToObservable();
        }
    }
}
