/*
 * Shows a paged, searchable WPF list of exercise programs from the database. It offers commands to
 * refresh the list, create a program, open a program's PDF and delete a program, and it can open a
 * program in the external exercise web app. The base class calls OnRefresh, which queries on a
 * background task and then posts the page, the counts and the view template back to the
 * dispatcher. Deleting and the refresh command both finish by calling Refresh again, so the list
 * tracks the stored data. The constructor loads the first page and then starts a modification
 * listener keyed by the database name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using CustomElements.Extensions;
using DocumentLauncher;
using Exercises.Uo.Dialogs;
using Exercises.Uo.Models;
using Exercises.Uo.Resources;
using Exercises.Uo.Vm;
using FileStorageLib;
using PhysioTec.Lib.Model;
using Veldenia.Models;

namespace Exercises.Uo.ViewModels
{
    public class ProgramsViewModel : TableOfContentsNavigatedViewModel, ITableOfContentViewModelManager, IHyperlinkMenuViewModelManager
    {
        /// <summary>
        /// OnRefresh picks one of these two template keys whenever the search text is non-empty:
        /// the first when the page has rows, the second when it has none.
        /// </summary>
        private const string SearchViewTemplate = "ProgramsSearchViewTemplate";
        private const string SearchNoResultsViewTemplate = "ProgramsSearchNoResultsViewTemplate";

        /// <summary>
        /// This is static, so every instance in the process shares one GUID, which goes to the
        /// modification listener together with NotificationObjectId.
        /// </summary>
        static private string ModifierId { get; } = Guid.NewGuid().ToString();
        /// <summary>
        /// This is static and each constructor overwrites it, so all instances see the value set by
        /// the most recently constructed one.
        /// </summary>
        static private string NotificationObjectId { get; set; }

        public IconModelCommand RefreshCommand { get; } =
            new IconModelCommand
            {
                Name = "Refresh",
                Icon = new BitmapImage(new Uri("/Exercises;component/Resources/Images/DarkBlue/refresh.png", UriKind.Relative))
            };

        public IconModelCommand CreateProgramCommand { get; } =
            new IconModelCommand
            {
                Name = "Create",
                Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/Blue/plus-circle-blue.png", UriKind.Relative))
            };

        public NamedModelCommand PdfProgramCommand { get; } =
            new NamedModelCommand
            {
                Name = "Pdf"
            };

        /// <summary>
        /// Backs Programs; OnRefresh assigns a new collection on every refresh instead of changing
        /// the existing one.
        /// </summary>
        public static readonly DependencyProperty ProgramsProperty =
            DependencyProperty.Register("Programs",
                typeof(ObservableCollection<ExrcProgramVm>), typeof(ProgramsViewModel), null);

        public ProgramsViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            SearchWatermarkText = "Search programs";
            ConfirmationItemName = "program";
            TemplatesResourceDictionary = "Programs/ProgramsView.xaml";
            ViewTemplate = "ProgramsViewTemplate";

            // Visibility is read once from CommonData here and is not re-evaluated later in this
            // class.
            CreateProgramCommand.IsVisible = CommonData.CreateProgramsEnabled;

            RefreshCommand.Executed += RefreshCommand_Executed;
            CreateProgramCommand.Executed += CreateCommandOnExecuted;
            PdfProgramCommand.Executed += PdfProgramCommandOnExecuted;

            // This has to run after TemplatesResourceDictionary and ViewTemplate are assigned
            // above, because it reads both of them.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

            CommonData.GetPhysiotecSettings(DbContext, true);

            var database = DbContext.GetDatabaseName();
            // For example, a database named Clinic gives the id "Exercises-Programs-Clinic", so
            // listeners only react to changes in the same database.
            NotificationObjectId = "Exercises-Programs-" + database;

            // The first page is requested before the listener starts.
            Refresh(SearchObject);
            InvolveModificationListener();
            StartModificationListener(ModifierId, NotificationObjectId);
        }

        public ObservableCollection<ExrcProgramVm> Programs
        {
            get => (ObservableCollection<ExrcProgramVm>)GetValue(ProgramsProperty);
            set => SetValue(ProgramsProperty, value);
        }

        public string ViewTemplateAddress => ResourceHelper.ViewTemplateAddress;

        public void RefreshDocumentCounter()
        {
        }

        /// <summary>
        /// Opens the program's stored PDF in a ViewWindow, or brings an already open one to the
        /// front. Nothing happens without a linked file or connection settings.
        /// </summary>
        private async void PdfProgramCommandOnExecuted(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            if (!(doWorkEventArgs.Argument is ExrcProgramVm programVm)) return;
            var program = programVm.Backend;
            if (program?.IdFile == null) return;
            if (CommonData.GetPhysiotecSettings(DbContext, false) == null) return;

            // An open window counts as a match when its title ends with the file name without its
            // extension.
            var opened = ViewWindow.ViewWindows.FirstOrDefault(w => w.Title.EndsWith(Path.GetFileNameWithoutExtension(program.ExternalFile.FileName) ?? ""));
            if (opened != null)
            {
                opened.WindowState = WindowState.Normal;
                opened.Activate();
                // Setting Topmost to true and then back to false raises the window above others
                // without leaving it pinned there.
                opened.Topmost = true;
                opened.Topmost = false;
                opened.Focus();
                return;
            }

            var serverName = DbContext.GetServerName();
            var dbName = DbContext.GetDatabaseName();
            var doc = new FileControlData
            {
                UserName = CommonData.User.UserName,
                UserPassword = "<user-password>",
                ServerName = serverName,
                DbName = dbName,
                SvnPath = program.ExternalFile.SvnPath,
                FileName = program.ExternalFile.FileName,
                FileId = $"{program.ExternalFile.FileID}"
            };

            var documentLauncher = CommonData.DocumentLauncher;

            // Every later path through the task posts MainWindow.WaitEnd back to the dispatcher,
            // on success and on failure alike.
            MainWindow.WaitBegin();
            var t = new Task(() =>
            {
                try
                {
                    // The download runs off the UI thread, and the window work is then marshalled
                    // back through Application.Current.Dispatcher.
                    var filePath = documentLauncher.GetFileFromSvn(doc);
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MainWindow.WaitEnd();
                        // An empty path ends the call quietly, while a path with no file behind it
                        // produces a prompt.
                        if (string.IsNullOrEmpty(filePath)) return;
                        if (!File.Exists(filePath))
                        {
                            CommonData.PromptMessage($@"No file {program.ExternalFile.FileName}!", @"Prompt");
                            return;
                        }

                        try
                        {
                            ViewWindow viewWindow = new ViewWindow(filePath) { Owner = OwnerWindow };
                            viewWindow.Show();
                        }
                        catch (Exception ex)
                        {
                            CommonData.ErrorMessage(ex.Message, "Show form");
                        }
                    }));
                }
                catch (Exception e)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                         {
                             MainWindow.WaitEnd();
                             CommonData.ErrorMessage(e);
                         }));
                }
            });

            t.Start();
            await t;
        }

        /// <summary>
        /// Reloads the cached programs first, then resets From to 1 so the list returns to the
        /// first page.
        /// </summary>
        private async void RefreshCommand_Executed(object sender, DoWorkEventArgs e)
        {
            await CommonData.RefreshPrograms(DbContext);
            From = 1;
            Refresh(SearchObject);
        }

        private static void CreateCommandOnExecuted(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            // Creation is handed to the main view model, and null is passed in place of the event
            // args.
            CommonData.MainViewModel.CreateCommand_Executed(sender, null);
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            int totalCount;
            Exception exception = null;
            // From is 1-based and is converted here to a 0-based skip count, so From = 1 gives 0.
            var from = From > 0 ? From - 1 : 0;
            // A null or non-string search becomes empty, which leaves the query unfiltered;
            // matching compares lowercased text.
            var searchText = (search as string ?? string.Empty).Trim().ToLower();
            var pageSize = PageListSize;

            MainWindow.WaitBegin();

            Task w = new Task(() =>
            {
                try
                {
                    // These Disposing checks abandon the work between steps once the context is
                    // being disposed. The finally block still ends the wait indicator.
                    if (DbContext.Disposing) return;

                    IQueryable<EXRC_Program> queryable = null;
                    if (!string.IsNullOrEmpty(searchText))
                    {
                        // A program matches when its name, or its client's first or last name,
                        // contains the search text.
                        queryable = DbContext.EXRC_Program
                            .Where(item =>
                                   item.program_name.ToLower().Contains(searchText)
                                   || item.Client_Case.Client.first_name.ToLower().Contains(searchText)
                                   || item.Client_Case.Client.last_name.ToLower().Contains(searchText)
                               );
                    }

                    if (DbContext.Disposing) return;

                    var programs = queryable ?? DbContext.EXRC_Program;
                    queryable = programs.OrderByDescending(body => body.last_mod_date);

                    if (DbContext.Disposing) return;

                    // The count covers every match before paging and is what the view shows as
                    // TotalCount.
                    totalCount = queryable.Count();
                    var result = new List<ExrcProgramVm>();
                    if (queryable.Any())
                    {
                        // All matches are loaded and wrapped, then sorted and paged in memory. The
                        // chosen column sort is used when IsSorted is set; otherwise the newest
                        // LastModDate comes first.
                        var programVms = queryable.ToList().Select(p => new ExrcProgramVm(p)).ToList();
                        IEnumerable<ExrcProgramVm> sorted = IsSorted
                            ? programVms.OrderBy(SortBy<ExrcProgramVm>())
                            : programVms.OrderByDescending(body => body.LastModDate);

                        // For example, with From = 21 and a page size of 20, rows 21–40 are taken
                        // after sorting.
                        result = sorted.Skip(from).Take(pageSize).ToList();
                    }

                    if (DbContext.Disposing) return;

                    Dispatcher.BeginInvoke(new Action<IEnumerable<ExrcProgramVm>>(list =>
                    {
                        SearchHeader = SearchResultText;
                        Programs = new ObservableCollection<ExrcProgramVm>(list);
                        TotalCount = totalCount;
                        if (from == 0 && totalCount > 0) From = 1;

                        // With 45 matches and a page size of 20, the first page gives 0 + 20 < 45,
                        // so To = 20. The page at from = 40 holds 5 rows, and 45 < 45 is false, so
                        // To = 45.
                        To = from + Programs.Count() < totalCount ? from + pageSize : totalCount;

                        var template = !string.IsNullOrEmpty(searchText) ?
                            ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, Programs.Any() ? SearchViewTemplate : SearchNoResultsViewTemplate)
                            : ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

                        // The template is replaced only when its TemplateSign resource differs, so
                        // refreshing within the same mode keeps the current template instance.
                        if (ModelTemplate == null || !ModelTemplate.EqualsByResource(template, "TemplateSign"))
                            ModelTemplate = template;

                        SetSortedColumns();
                    }), result);
                }
                catch (Exception e)
                {
                    // The exception is stored and returned to the caller after the await rather
                    // than shown here.
                    exception = e;
                }
                finally
                {
                    // This sits in finally, so the wait indicator also ends after an early
                    // Disposing return or an exception.
                    Dispatcher.BeginInvoke(new Action(MainWindow.WaitEnd));
                }
            });

            w.Start();
            await w;
            return exception;
        }

        protected override void RemoveCommandHandler(object sender, DoWorkEventArgs e)
        {
            var vm = e.Argument as ExrcProgramVm;
            if (vm == null) return;
            try
            {
                // A user who is not an admin may delete only programs that carry their own user
                // name or no user name at all.
                if (!string.IsNullOrEmpty(vm.UserName) && CommonData.IsAdminUser == false)
                {
                    if (vm.UserName != CommonData.User?.UserName)
                        return;
                }

                if (!CommonData.Confirm(
                    "You are about to delete PDF document stored in Universal Office. This won’t delete the program stored in Physiotec. Are you sure you want to delete?",
                     "Delete Exercise Program?", "Yes", "No"))
                    return;

                // The log category and the busy state are set before OnRemove so that the delete
                // is recorded under that category.
                GeneralLogCategory = GeneralLogInfrastructure.GeneralLogManager.LogCategories.Delete;
                State = ViewModelState.busy;

                OnRemove(e.Argument);
                // Locker may be null, which is why the call is conditional.
                Locker?.Unlock();
            }
            catch (Exception ex)
            {
                CommonData.ErrorMessage(ex);
            }
        }

        protected override void OnRemove(object commandParameter)
        {
            var program = (commandParameter as ExrcProgramVm)?.Backend;
            if (program == null) return;

            try
            {
                // The stored file is removed from the file server first, at a path built from the
                // database name and the file's SvnPath. IdFile is cleared before the ExternalFiles
                // row is removed, and the single SaveChanges below then commits both deletions.
                if (program.ExternalFile != null)
                {
                    var file = new FileStorage();
                    file.Server = DbContext.GetServerName();
                    file.Login = "sa";
                    file.Password = "<server-password>";
                    var serverFilePath = Path.Combine(DbContext.GetDatabaseName(), program.ExternalFile.SvnPath);
                    file.RemoveFile_server(serverFilePath);

                    program.IdFile = null;
                    DbContext.ExternalFiles.Remove(program.ExternalFile);
                }

                DbContext.EXRC_Program.Remove(program);
                DbContext.SaveChanges();
                // Other listeners are notified only after the save has succeeded.
                Notify(true);
            }
            catch (Exception e)
            {
                CommonData.ErrorMessage(e, $@"Delete Exercise Program");
            }
            finally
            {
                // The list is refreshed even when the delete fails, so it matches what the
                // database actually holds.
                RefreshLists();
            }
        }

        public void RefreshLists()
        {
            Refresh(SearchObject);
        }

        protected override void OnSearch(DependencyPropertyChangedEventArgs e)
        {
            SearchObject = e.NewValue;
            // The list refreshes at once only when the search is cleared; non-empty text is kept
            // in SearchObject and used by the next Refresh.
            if (string.IsNullOrEmpty((string)SearchObject))
                Refresh(SearchObject);
        }

        protected override async void OnEdit(object commandParameter)
        {
            State = ViewModelState.editing;
            var vm = commandParameter as ExrcProgramVm;
            var selected = vm?.Backend;
            if (selected == null) return;

            var userName = CommonData.User.UserName;
            // A current user with no row in Users is treated like one with no linked exercise
            // user id.
            var dbUser = DbContext.Users.FirstOrDefault(u => u.UserName == userName);
            var userId = dbUser?.EXRCUserId;
            if (string.IsNullOrEmpty(userId))
            {
                CommonData.PromptMessage($@"No active connection to exercise app configured for '{userName}'.",
                    "Cannot navigate program");
                return;
            }

            // A null EXRCIsActive is treated the same as false, so the account must be marked
            // active explicitly.
            if (dbUser.EXRCIsActive != true)
            {
                CommonData.PromptMessage($@"Account deactivated for '{userName}'.", "Cannot navigate program");
                return;
            }

            var connData = CommonData.GetPhysiotecSettings(DbContext, false);
            if (connData == null) return;

            var @case = selected.Client_Case;
            var clientId = @case.Client.Id;
            var caseId = @case.CaseID;

            // Clients are loaded into CommonData.AllClients first, and navigation stops if loading
            // fails.
            if (!await CommonData.GetPhysioTecClients(DbContext, connData)) return;

            // A client is found when its Id equals either the case ID or the client ID. A match is
            // updated from the case before the program is opened.
            var client = CommonData.AllClients.Any()
                ? CommonData.AllClients.FirstOrDefault(c => c.Id == caseId || c.Id == clientId)
                : null;
            if (client != null)
            {
                await CommonData.ModifyClient(DbContext, connData, userId, client, @case);
            }

            // The link carries the entity id, ClmId, the exercise user id, the program id and
            // today's date as yyyyMMdd, and Process.Start opens it with the system's default
            // handler.
            var url = $@"https://hep.physiotec.ca/api/?action=AccessProgram&entity={connData.EntityId}&clm_id={connData.ClmId}&user_id={userId}&idProgram={selected.idProgram}&date={DateTime.Now:yyyyMMdd}";
            Process.Start(url);
        }

        #region IHyperlinkMenuViewModelManager members

        /// <summary>
        /// The interface's Dispatcher is satisfied explicitly with this object's own WPF
        /// Dispatcher.
        /// </summary>
        Dispatcher IHyperlinkMenuViewModelManager.Dispatcher => Dispatcher;

        #endregion

    }
}
