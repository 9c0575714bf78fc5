/*
 * Creates a new company database on the selected SQL Server from a backup file, through a flipping
 * view that moves between input, progress, complete and error states. LoadNewDbName picks the next
 * free database name and the default data and log folders. CheckBackup reruns whenever
 * BusinessName changes: it checks the name and file on the UI thread, then reads the backup and
 * the server's databases on a worker task. StartCommand_Executed restores the backup, can extract
 * the repository and runs the database update. Worker tasks never touch dependency properties
 * directly; they post every change through Dispatcher, and CommonData.BackupDir is static state
 * that CheckBackup rewrites.
 */
using BackupManagerApp.Models.Backups;
using BackupManagerApp.Resources;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.SqlServer.Management.Smo;
using BackupManagerApp.Archivers;

namespace BackupManagerApp.ViewModels
{
    public class NewCompanyViewModel : FlippingViewModel
    {
        #region Properties
        /// <summary>
        /// Every change to BusinessName reruns CheckBackup, so ErrorInfo tracks the name as it is
        /// typed.
        /// </summary>
        public static readonly DependencyProperty BusinessNameProperty = DependencyProperty.Register("BusinessName", typeof(string), typeof(NewCompanyViewModel), new PropertyMetadata((d, e) => (d as NewCompanyViewModel)?.CheckBackup()));
        public static readonly DependencyProperty NewDbNameProperty = DependencyProperty.Register("NewDbName", typeof(string), typeof(NewCompanyViewModel));
        public static readonly DependencyProperty IncludeRepositoryProperty = DependencyProperty.Register("IncludeRepository", typeof(bool), typeof(NewCompanyViewModel));
        /// <summary>
        /// WPF raises this callback only when the value actually changes, so IncludeRepository
        /// follows the backup's repository flag by default and the user can still override it
        /// afterwards.
        /// </summary>
        public static readonly DependencyProperty RepositoryExistsInBackupProperty = DependencyProperty.Register("RepositoryExistsInBackup", typeof(bool), typeof(NewCompanyViewModel), new PropertyMetadata((d, e) => { if (!(d is NewCompanyViewModel viewModel)) return; viewModel.IncludeRepository = (bool)e.NewValue; }));
        public static readonly DependencyProperty DbPathProperty = DependencyProperty.Register("DbPath", typeof(string), typeof(NewCompanyViewModel));
        public static readonly DependencyProperty LogPathProperty = DependencyProperty.Register("LogPath", typeof(string), typeof(NewCompanyViewModel));

        public string BusinessName
        {
            get => (string)GetValue(BusinessNameProperty);
            set => SetValue(BusinessNameProperty, value);
        }

        public string NewDbName
        {
            get => (string)GetValue(NewDbNameProperty);
            set => SetValue(NewDbNameProperty, value);
        }

        public bool IncludeRepository
        {
            get => (bool)GetValue(IncludeRepositoryProperty);
            set => SetValue(IncludeRepositoryProperty, value);
        }

        public bool RepositoryExistsInBackup
        {
            get => (bool)GetValue(RepositoryExistsInBackupProperty);
            set => SetValue(RepositoryExistsInBackupProperty, value);
        }

        public string DbPath
        {
            get => (string)GetValue(DbPathProperty);
            set => SetValue(DbPathProperty, value);
        }

        public string LogPath
        {
            get => (string)GetValue(LogPathProperty);
            set => SetValue(LogPathProperty, value);
        }
        #endregion

        /// <summary>
        /// Starts in the input template and note viewer; StartCommand's Executed event drives the
        /// restore.
        /// </summary>
        public NewCompanyViewModel(IDataMultiplexer multiplexer) : base(multiplexer)
        {
            ImageSource = "/Universal Backup;component/Resources\\Images\\Backup Utility\\add-co-light-blue.png";
            ModelTemplate = ResourceHelper.GetViewModelTemplate("NewCompanyView.xaml", "NewCompanyViewTemplate");
            NoteViewer = ResourceHelper.GetNoteViewer("NewCompanyView.xaml");
            StartCommand.Executed += StartCommand_Executed;
        }

        /// <summary>
        /// Loads a new DB name and the default data and log paths
        /// </summary>
        public async Task<Exception> LoadNewDbName()
        {
            // These locals are filled on the worker thread and copied to the dependency properties
            // only after the task succeeds.
            string newDbName = null;
            string newDbPath = null;
            string newLogPath = null;

            var server = DataMultiplexer.SelectedServer;
            // The task returns any exception as its result instead of faulting, so awaiting it
            // never throws and the caller gets the error as a value.
            var loadTask = new Task<Exception>(() =>
            {
                try
                {
                    //load a new DB name and the default paths
                    var dbNumbers = server.Databases.OfType<Database>().Where(item => item.Name.StartsWith(CommonData.DefaultDataBaseName))
                                                .ToList()
                                                .Select(item =>
                                                {
                                                    // A name of the base plus "3" gives 3; the bare base
                                                    // name or a non-numeric suffix gives 0; a suffix
                                                    // like "-2" parses to -2 and the filter below drops
                                                    // it.
                                                    if (int.TryParse(item.Name.Replace(CommonData.DefaultDataBaseName, string.Empty), out var n))
                                                        return n;
                                                    return 0;
                                                }).Where(n => n >= 0)
                                                .Distinct()
                                                .ToArray();

                    // With databases named base, base2 and base5 the numbers are {0,2,5}, so the
                    // new name is base6; with none matching, the bare base name is used.
                    newDbName = CommonData.DefaultDataBaseName + (!dbNumbers.Any() ? string.Empty : (dbNumbers.Max() + 1).ToString(CultureInfo.InvariantCulture));

                    try
                    {
                        // The server's default file and log folders are preferred; when they are
                        // empty the master database folders are used instead.
                        newDbPath = !string.IsNullOrEmpty(server.DefaultFile) ? server.DefaultFile : server.Information.MasterDBPath;
                        newLogPath = !string.IsNullOrEmpty(server.DefaultLog) ? server.DefaultLog : server.Information.MasterDBLogPath;
                    }
                    catch
                        {
                        // If reading the defaults throws, the master paths are used; a failure
                        // here reaches the outer catch.
                        newDbPath = server.Information.MasterDBPath;
                        newLogPath = server.Information.MasterDBLogPath;
                    }

                    return null;
                }
                catch (Exception e)
                {
                    return e;
                }
            });

            loadTask.Start();
            await loadTask;

            // On failure the properties keep their previous values.
            if (loadTask.Result != null)
            {
                return loadTask.Result;
            }

            // Dependency properties belong to the UI thread, so the results are applied through
            // the Dispatcher.
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                NewDbName = newDbName;
                DbPath = newDbPath;
                LogPath = newLogPath;
            }));

            return null;
        }

        #region Methods
        /// <summary>
        /// Quick checks run on the UI thread and stop at the first problem; only a valid name and
        /// an existing file start the background check.
        /// </summary>
        protected override void CheckBackup()
        {
            var businessName = (BusinessName ?? string.Empty).Trim();
            if (string.IsNullOrEmpty(businessName))
            {
                ErrorInfo = "Enter Company name";
                return;
            }

            var backupFile = FileOfBackup;
            if (string.IsNullOrEmpty(backupFile) || !File.Exists(backupFile))
            {
                // Clearing BackupDir keeps details from a previously chosen file from surviving
                // once the file is gone.
                CommonData.BackupDir = null;
                ErrorInfo = "Enter Backup File";
                return;
            }

            var server = DataMultiplexer.SelectedServer;
            // Started without being awaited; every result, including exceptions, reaches the view
            // only through ErrorInfo.
            var checkTask = new Task(() =>
            {
                try
                {
                    CommonData.BackupDir = new BackupDirInfo(backupFile);
                    // A non-empty ErrorInfo from BackupDirInfo means the backup cannot be used, so
                    // the duplicate-name check is skipped.
                    if (!string.IsNullOrEmpty(CommonData.BackupDir.ErrorInfo))
                    {
                        Dispatcher.BeginInvoke(new Action(() => ErrorInfo = CommonData.BackupDir.ErrorInfo));
                        return;
                    }

                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // IncludeRepository is also set here because the RepositoryExistsInBackup
                        // callback does not fire when the value is unchanged.
                        RepositoryExistsInBackup = CommonData.BackupDir.IsExistsRepository;
                        IncludeRepository = RepositoryExistsInBackup;
                    }));

                    var orderedDbs = server.Databases.OfType<Database>().Where(item => item.Name.StartsWith(CommonData.DefaultDataBaseName));
                    // The query is run here by ToList(), so databases are enumerated on this worker
                    // thread, not on the UI thread by Any() below.
                    var companyNames = orderedDbs.Select(CommonData.GetDbLogicalName).ToList();

                    // An empty ErrorInfo marks the input as valid; the match against the trimmed
                    // name is exact and case-sensitive.
                    Dispatcher.BeginInvoke(new Action(() => ErrorInfo = companyNames.Any(item => item == businessName) ? "The selected company name already exists" : string.Empty));
                }
                catch (Exception ex)
                {
                    Dispatcher.BeginInvoke(new Action(() => ErrorInfo = ex.Message));
                }
            });
            checkTask.Start();
        }

        /// <summary>
        /// An async void event handler: the worker reports errors through its result, so nothing
        /// escapes here.
        /// </summary>
        private async void StartCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var server = DataMultiplexer.SelectedServer;
            // The timeout is in seconds, giving long restores up to an hour per statement.
            server.ConnectionContext.StatementTimeout = 3600;

            ProgressValue = 5;

            // Dependency properties can be read only on the UI thread, so they are copied into
            // locals before the worker starts.
            var newDbName = NewDbName;
            var includeRepository = IncludeRepository;
            var companyName = BusinessName;
            var dbPath = DbPath;
            var logPath = LogPath;
            var task = new Task<Exception>(() =>
            {
                try
                {
                    // Check the availability of the company name
                    if (server.Databases.OfType<Database>().Select(CommonData.GetDbLogicalName).Any(item => item == companyName))
                    {
                        // The name is checked again here because the earlier CheckBackup result
                        // may be stale by the time Start runs.
                        throw new Exception("Selected business name is already exists!");
                    }

                    // Create database
                    var extractor = new DbBackupExtractor(server, MainViewModel.Log);
                    // The restore's percentage callbacks are posted to ProgressValue on the UI
                    // thread.
                    extractor.Restore(newDbName, dbPath, logPath, false, true, companyName, (restoreSender, restoreE) => Dispatcher.BeginInvoke(new Action(() => ProgressValue = restoreE.Percent)));

                    // Extract repository
                    if (includeRepository)
                    {
                        // Each archive entry's share of 100; with Total 40 it is 2.5, so Completed
                        // 10 shows 25. Progress starts again from zero for this phase.
                        var percentValue = 0.0;
                        var zip = new Zip(MainViewModel.Log);
                        zip.PropertyChanged += (zipSender, zipE) =>
                        {
                            switch (zipE.PropertyName)
                            {
                                case nameof(Zip.Total):
                                    percentValue = 100.0 / zip.Total;
                                    break;

                                case nameof(Zip.Completed):
                                    {
                                        var percent = zip.Completed * percentValue;
                                        Dispatcher.BeginInvoke(new Action(() => ProgressValue = (int)percent));
                                        break;
                                    }
                            }
                        };
                        // ExtractRepository returns its error instead of throwing; rethrowing
                        // sends it to the same catch as every other failure.
                        var repositoryEx = extractor.ExtractRepository(newDbName, zip, true);
                        if (repositoryEx != null)
                        {
                            throw repositoryEx;
                        }
                    }

                    // Runs after the restore and the optional extraction, once the new database is
                    // in place.
                    CommonData.RunDbUpdate(server, newDbName, true);

                    // On success, the newCompany access mode is switched to sa.
                    if (CommonData.Mode == CommonData.AccessMode.newCompany)
                    {
                        CommonData.Mode = CommonData.AccessMode.sa;
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged and returned as the task result, not thrown.
                    MainViewModel.Log?.Error("NewCompany", ex);
                    return ex;
                }

                return null;
            });

            // The progress view and wait flip are shown before the work starts.
            NoteViewer = ResourceHelper.GetNoteViewer("NewCompanyView.xaml", "ProgressNoteViewer");
            ModelTemplate = ResourceHelper.GetViewModelTemplate("NewCompanyView.xaml", "ProgressViewTemplate");
            DataMultiplexer.FlippingTemplateKey = WaitFlippingTemplateKey;
            task.Start();
            await task;

            if (task.Result == null)
            {
                // Success shows the complete view and the finish flip; on failure the message is
                // shown and the original flip key is restored.
                DataMultiplexer.FlippingTemplateKey = FinishFlippingTemplateKey;
                ModelTemplate = ResourceHelper.GetViewModelTemplate("NewCompanyView.xaml", "CompleteViewTemplate");
            }
            else
            {
                ErrorMessage(task.Result.Message);
                DataMultiplexer.FlippingTemplateKey = FlippingTemplateKey;
            }
        }
        #endregion
    }
}
