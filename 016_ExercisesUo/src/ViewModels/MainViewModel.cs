/*
 * Drives the main window of the exercise module: it holds the command set shown in the menu, wires
 * each command's Executed event to a handler, and swaps the active child view model as the user
 * picks commands. The create command checks the signed-in user's link to the external exercise
 * service, asks for a patient and a program name, makes sure the client exists remotely, then adds
 * the program there and stores it locally before opening it in the browser. Value and system
 * commands replace the current view, but first ask before discarding unsaved work in a hyperlink
 * menu view. Replaced child views are disposed by the CurrentViewModel change callback.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using BaseCommunications.TCP.AbstractLayer;
using Client.Base.Models;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using Exercises.Uo.Dialogs;
using Exercises.Uo.Models;
using Exercises.Uo.Resources;
using PhysioTec.Lib.Model;
using UniversalInfrastructure.Communication.ExercisesProcess;
using Veldenia.Models;
using Label = CustomElements.Commands.LabeledModelCommand;

namespace Exercises.Uo.ViewModels
{
    public class MainViewModel : AbstractViewModel, ITableOfContentViewModelManager, IHyperlinkMenuViewModelManager
    {
        /// <summary>
        /// True until the first system command gets past the discard check, so only that first
        /// settings view can be opened on the trial request command.
        /// </summary>
        private bool _firstSystemCommand = true;

        public MainViewModel(Window ownerWindow) : base(ownerWindow)
        {
            // Assigning ServiceCommand runs the ServiceCommand change callback, which hooks the
            // handlers and selects the starting command.
            CommonData.MainViewModel = this;
            ServiceCommand = new ExerciseCommandsModel();
            ModelTemplate = ResourceHelper.GetViewModelTemplate("MainView.xaml", "MainViewTemplate");
        }

        public override void Dispose()
        {
            base.Dispose();
            // The current child view is disposed after the base cleanup.
            CurrentViewModel?.Dispose();
        }

        /// <summary>
        /// Returns true without asking unless the current view is a hyperlink menu whose inner view
        /// is not idle; only then does the user choose, and Yes means the pending changes may be
        /// dropped.
        /// </summary>
        private bool IsProceedFurtherProcess()
        {
            if (!(CurrentViewModel is HyperlinkMenuViewModel menuVm)) return true;
            if (menuVm.CurrentViewModel == null || menuVm.CurrentViewModel.State == TableOfContentsViewModel.ViewModelState.idle) return true;
            return MessageBox.Show(DiscardChangesMessage, DiscardChangesHeader, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        #region Commands

        /// <summary>
        /// Runs the same link and active checks as the create command, then opens the client detail
        /// page of the exercise service in the default browser for the linked user id. Unlike the
        /// create command it uses First, so the signed-in user must have a row in Users.
        /// </summary>
        private static void GotoCommandOnExecuted(object sender, DoWorkEventArgs e)
        {
            var login = CommonData.User.UserName;
            using (var dbContext = new UniversalCPRContext())
            {
                var user = dbContext.Users.First(u => u.UserName == login);
                var id_user = user.EXRCUserId;
                if (string.IsNullOrEmpty(id_user))
                {
                    CommonData.PromptMessage($"No active connection to exercise app configured for '{login}'.", "Cannot create program");
                    return;
                }

                if (user.EXRCIsActive != true)
                {
                    CommonData.PromptMessage($"Account deactivated for '{login}'.", "Cannot create program");
                    return;
                }

                // Stops quietly when no service settings are returned for this database.
                var physSettings = CommonData.GetPhysiotecSettings(dbContext, false);
                if (physSettings == null) return;

                Process.Start($"https://hep.physiotec.ca/api/?action=LogUser&entity={physSettings.EntityId}&clm_id={physSettings.ClmId}&user_id={id_user}&page=client_detail");
            }
        }

        public async void CreateCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var login = CommonData.User.UserName;
            using (var dbContext = new UniversalCPRContext())
            {
                // A signed-in user with no row in Users is treated like one with no linked
                // exercise user id.
                var user = dbContext.Users.FirstOrDefault(u => u.UserName == login);
                var id_user = user?.EXRCUserId;
                if (string.IsNullOrEmpty(id_user))
                {
                    CommonData.PromptMessage($"No active connection to exercise app configured for '{login}'.", "Cannot create program");
                    return;
                }

                if (user.EXRCIsActive != true)
                {
                    CommonData.PromptMessage($"Account deactivated for '{login}'.", "Cannot create program");
                    return;
                }

                // Patient search comes first; closing it without a result ends the command.
                var dialogPatient = new SearchPatientsDialog { Owner = OwnerWindow };
                dialogPatient.ShowDialog();
                if (dialogPatient.Result == null) return;

                // The chosen case must exist in Client_Case, since First is used.
                var clientCase = dbContext.Client_Case.First(cs => cs.CaseID == dialogPatient.Result.CaseID);

                var dialog = new CreateProgramDialog(dbContext.Database.Connection.ConnectionString, clientCase) { Owner = OwnerWindow };
                dialog.ShowDialog();
                if (dialog.DialogResult != true) return;

                // Trailing dots are removed after trimming, so " Knee rehab.. " becomes "Knee
                // rehab".
                await CreateProgram(dbContext, id_user, clientCase, dialog.ProgramName.Trim().TrimEnd('.'));
            }
        }

        /// <summary>
        /// Returns false at the first step that fails and true once the program is added remotely,
        /// stored locally and opened. Steps run in order: load service settings, find or add the
        /// remote client, mark the local client active and bump its program counter, add the
        /// program, read its details back, then save the local program record.
        /// </summary>
        private async Task<bool> CreateProgram(UniversalCPRContext dbContext, string userId, Client_Case clientCase, string programName)
        {
            var connData = CommonData.GetPhysiotecSettings(dbContext, false);
            if (connData == null) return false;

            var clientId = clientCase.Client.Id;
            var caseId = clientCase.CaseID;

            // Fills CommonData.AllClients, which is searched next; a remote client matches when
            // its Id equals either the case id or the client id.
            await CommonData.GetPhysioTecClients(dbContext, connData);
            var findClient = CommonData.AllClients != null && CommonData.AllClients.Any()
                ? CommonData.AllClients.FirstOrDefault(c => c.Id == caseId || c.Id == clientId)
                : null;

            // The locale stays empty unless the client's language equals one of the known
            // languages ignoring case; for example "french" matches an entry "French", and the
            // matching entry is what gets converted.
            var locale = string.Empty;
            if (!string.IsNullOrEmpty(clientCase.Client.Language) &&
                ExerciseUsersViewModel.Languages.Any(l => l.ToLower() == clientCase.Client.Language.ToLower()))
            {
                locale = ExerciseUsersViewModel.Languages.FirstOrDefault(l => l.ToLower() == clientCase.Client.Language.ToLower());
                if (string.IsNullOrEmpty(locale)) locale = "English";
            }

            locale = CommonData.Language2Locale(locale);

            // With no match in the list, a single lookup by client id is tried, and only when that
            // also finds nothing is the client added. A client found by that lookup is not
            // modified.
            if (findClient == null)
            {
                var client = await CommonData.GetPhysioTecClient(dbContext, connData, clientId);
                if (client == null)
                {
                    var lastName = clientCase.Client.last_name;
                    var firstName = clientCase.Client.first_name;
                    var email = clientCase.Client.Email?.Trim();

                    var addClientCommand = new ExerciseAddClientCommand(connData.EntityId, connData.ClmId, connData.PhysiotecApiType, CommonData.User.UserName, CommonData.SelectedDbDescription.ConnectionString)
                    {                    
                        UserId = userId,
                        ClientId = clientId,
                        FirstName = firstName,
                        LastName = lastName,
                        Locale = locale,
                        Email = email
                    };

                    var clientResult = await CommonData.PhysioTecPUT(dbContext, connData, "Add client", addClientCommand, false);
                    if (!clientResult) return false;
                }
            }

            // A client that was not active and has no program counter yet starts program
            // numbering at 0, so its first program gets number 1.
            if (clientCase.Client.EXRCIsActive != true && clientCase.Client.programCounter == null) clientCase.Client.programCounter = 0;
            // A client found in the remote list is updated with the case data; a failed update
            // stops here before the counter changes.
            clientCase.Client.EXRCIsActive = true;
            if (findClient != null)
            {
                if (!await CommonData.ModifyClient(dbContext, connData, userId, findClient, clientCase)) return false;
            }

            // For case 42 with a counter of 3, the counter becomes 4 and is saved, giving program
            // id "42-4".
            clientCase.Client.programCounter = clientCase.Client.programCounter + 1;
            dbContext.SaveChanges();
            var programId = $"{caseId}-{clientCase.Client.programCounter}";

            var addProgramCommand = new ExerciseAddProgramCommand(connData.EntityId, connData.ClmId, connData.PhysiotecApiType, CommonData.User.UserName, CommonData.SelectedDbDescription.ConnectionString)
            {            
                UserId = userId,
                ClientId = clientId,
                ProgramName = programName,
                ProgramId = programId
            };

            var programResult = await CommonData.PhysioTecPUT(dbContext, connData, "Add program", addProgramCommand, false);
            if (!programResult)
            {
                CommonData.ErrorMessage("Program not created, check it`s name.", "Add program");
                return false;
            }

            var getProgramCommand = new ExerciseGetProgramDetailsCommand(connData.EntityId, connData.ClmId, connData.PhysiotecApiType, CommonData.User.UserName, CommonData.SelectedDbDescription.ConnectionString)
            {
                ProgramId = programId
            };

            // The program is read back because its remote id and creation date are needed for the
            // local record and the link.
            var resultCommand = await CommonData.PhysioTecGET(dbContext, connData, "Get program info", getProgramCommand, true);
            if (resultCommand?.IsSuccess != true)
            {
                CommonData.ErrorMessage("Program not created, check it`s name.", "Get program info");
                return false;
            }

            if (!(resultCommand is ExerciseGetProgramDetailsCommand programDetailsCommand)) return false;
            // The details arrive as a byte array that must deserialize to a program object,
            // otherwise nothing is stored.
            if (!(AbstractCommunicator.ObjectFromByteArray(programDetailsCommand.Result) is PhProgram extProgram)) return false;

            dbContext.EXRC_Program.Add(new EXRC_Program
            {
                program_id = programId,
                client_id = caseId,
                program_name = programName,
                creation_date = extProgram.CreationDate,
                title = extProgram.Title ?? programName,
                idProgram = extProgram.IdProgram,
                last_mod_date = DateTime.Now,
                UserName = CommonData.User.UserName
            });
            
            dbContext.SaveChanges();

            // An open programs view is refreshed in place; any other view is replaced by a new
            // programs view.
            if (CurrentViewModel is ProgramsViewModel) (CurrentViewModel as ProgramsViewModel)?.RefreshLists();
            else CurrentViewModel = new ProgramsViewModel(OwnerWindow, this);

            // Opens the new program in the browser, passing the remote program id and today's date
            // as four-digit year, month and day.
            Process.Start($"https://hep.physiotec.ca/api/?action=AccessProgram&entity={connData.EntityId}&clm_id={connData.ClmId}&user_id={userId}" +
                          $"&idProgram={extProgram.IdProgram}&date={DateTime.Now.ToString("yyyyMMdd")}");
            return true;
        }

        /// <summary>
        /// Handles the menu's value commands; only the "All programs" label builds a view.
        /// </summary>
        private void ValueCommand_Executed(object sender, DoWorkEventArgs e)
        {
            if (!IsProceedFurtherProcess())
            {
                // When the user keeps the changes, the selection is cleared later on the
                // dispatcher instead of inside this handler.
                Dispatcher.BeginInvoke(new Action(() => { ServiceCommand.CurrentCommand = null; }));
                return;
            }

            // Clears the system selection so only one of the two menus is selected.
            ServiceCommand.CurrentSystemCommand = null;
            if (!(sender is Label command)) return;
            if (command.Name == "All programs")
            {
                // The old view is disposed directly and again through the property callback when
                // it is replaced.
                CurrentViewModel?.Dispose();
                CurrentViewModel = null;
                CurrentViewModel = new ProgramsViewModel(OwnerWindow, this);
            }
        }

        private void SystemCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // For the profile command, a busy hyperlink menu view makes this return silently
            // instead of asking to discard changes.
            if ((ExerciseCommandsModel.SystemOperations?)ServiceCommand.CurrentSystemCommand?.Label == ExerciseCommandsModel.SystemOperations.Profile)
            {
                if (CurrentViewModel is HyperlinkMenuViewModel menuVm && menuVm.CurrentViewModel != null && menuVm.CurrentViewModel.State != TableOfContentsViewModel.ViewModelState.idle) return;
            }

            if (!IsProceedFurtherProcess())
            {
                // If the user keeps the changes, the settings system command is reselected later
                // on the dispatcher.
                Dispatcher.BeginInvoke(new Action(() => { ServiceCommand.CurrentSystemCommand = ServiceCommand.SystemCommands.FirstOrDefault(item => (ExerciseCommandsModel.SystemOperations)item.Label == ExerciseCommandsModel.SystemOperations.Settings); }));
                return;
            }
            
            CurrentViewModel?.Dispose();
            CurrentViewModel = null;

            ServiceCommand.CurrentCommand = null;

            var isViewAndBilling = false;
            using (var dbContext = new UniversalCPRContext())
            {
                // True as soon as any user row has a non-empty exercise user id.
                isViewAndBilling = dbContext.Users.Any(u => u.EXRCUserId != null && u.EXRCUserId != "");
            }
            
            // The trial request command is passed only on the first system command and only when
            // no user is linked yet.
            CurrentViewModel = new SettingsMenuViewModel(OwnerWindow, this, isViewAndBilling, _firstSystemCommand && !isViewAndBilling ? "TrialRequestCommand" : null);
            _firstSystemCommand = false;
        }

        public void RefreshLists()
        {
            (CurrentViewModel as ProgramsViewModel)?.RefreshLists();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The change callback disposes the old view model on every change, including when it is
        /// set to null.
        /// </summary>
        public static readonly DependencyProperty CurrentViewModelProperty = DependencyProperty.Register("CurrentViewModel", typeof(AbstractViewModel), typeof(MainViewModel), new PropertyMetadata((d, e) => { (e.OldValue as AbstractViewModel)?.Dispose(); }));
        /// <summary>
        /// On each change the handlers are removed from the old command set and added to the new
        /// one, so no command keeps a handler from a replaced set.
        /// </summary>
        public static readonly DependencyProperty ServiceCommandProperty = DependencyProperty.Register("ServiceCommand", typeof(ExerciseCommandsModel), typeof(MainViewModel), new PropertyMetadata((d, e) =>
        {
            var obj = d as MainViewModel;
            if (e.OldValue is ExerciseCommandsModel obsoletCommands)
            {
                foreach (var command in obsoletCommands.CreateCommands) command.Executed -= obj.CreateCommand_Executed;
                foreach (var command in obsoletCommands.Commands) command.Executed -= obj.ValueCommand_Executed;
                foreach (var command in obsoletCommands.SystemCommands) command.Executed -= obj.SystemCommand_Executed;
                if (obsoletCommands.GotoPhCommand != null) obsoletCommands.GotoPhCommand.Executed -= GotoCommandOnExecuted;
            }

            if (!(e.NewValue is ExerciseCommandsModel newCommands)) return;
            foreach (var command in newCommands.CreateCommands) command.Executed += obj.CreateCommand_Executed;
            foreach (var command in newCommands.Commands) command.Executed += obj.ValueCommand_Executed;
            foreach (var command in newCommands.SystemCommands) command.Executed += obj.SystemCommand_Executed;
            if (newCommands.GotoPhCommand != null) newCommands.GotoPhCommand.Executed += GotoCommandOnExecuted;

            // Prefers the settings system command, falling back to the first system command; with
            // ShowSettingsOnStart it becomes the selection, otherwise the first value command is
            // selected.
            var systemCommand = newCommands.SystemCommands.FirstOrDefault(item => item.Label.Equals(ExerciseCommandsModel.SystemOperations.Settings)) ?? newCommands.SystemCommands.FirstOrDefault();
            if (CommonData.ShowSettingsOnStart && systemCommand != null)
            {
                newCommands.CurrentSystemCommand = systemCommand;
                return;
            }

            newCommands.CurrentCommand = newCommands.Commands.FirstOrDefault();
        }));

        public enum ViewModelState
        {
            Idle,
            Busy
        }

        public AbstractViewModel CurrentViewModel
        {
            get => (AbstractViewModel)GetValue(CurrentViewModelProperty);
            set => SetValue(CurrentViewModelProperty, value);
        }

        public ExerciseCommandsModel ServiceCommand
        {
            get => (ExerciseCommandsModel)GetValue(ServiceCommandProperty);
            set => SetValue(ServiceCommandProperty, value);
        }

        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(ViewModelState), typeof(MainViewModel), new PropertyMetadata(ViewModelState.Idle));
        /// <summary>
        /// Setting Busy starts the main window's wait indicator and any other value ends it; writes
        /// that go through SetValue instead of this setter skip both calls.
        /// </summary>
        public ViewModelState State
        {
            get => (ViewModelState)GetValue(StateProperty);
            set
            {
                SetValue(StateProperty, value);
                if (State == ViewModelState.Busy) MainWindow.WaitBegin();
                else MainWindow.WaitEnd();
            }
        }

        public string ViewTemplateAddress => ResourceHelper.ViewTemplateAddress;

        #endregion

        #region HyperlinkMenu

        /// <summary>
        /// Hands this object's dispatcher to hyperlink menu views through the interface.
        /// </summary>
        Dispatcher IHyperlinkMenuViewModelManager.Dispatcher => Dispatcher;

        #endregion

        #region TableOfContents

        public void RefreshDocumentCounter()
        {
        }

        #endregion
    }
}
