/*
 * Wires the eClaim command buttons to handlers that replace the view model shown in this module or
 * open a separate window. The constructor subscribes each create, value and system command's
 * Executed event. Initialize picks the starting command from database contents and the user name,
 * and Deinitialize disposes the current view and clears both selections. Before a value or system
 * command swaps the view, IsProceedFurtherProcess checks whether unsaved edits in the inner view
 * may be dropped. If the user refuses, the selection is reset through the dispatcher instead of
 * swapping views.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Client.Base.Extensions;
using Client.Base.Modules.AbstractLayer;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using Client.Base.Windows;
using Client.Base.Models;
using Client.Base.Models.AbstractLayer;
using eClaim.Models;
using eClaim.Resources;
using eClaim.SpecialStart;
using eClaim.ViewModels;
using eClaim.Dialogs;
using Veldenia.Models;
using eClaim.ViewModels.EClaimInvoices;
using System;
using CustomElements.Commands;
using eClaim.ViewModels.AuditTrail;

namespace eClaim
{
    public class Module : AbstractModule
    {
        #region Properties

        /// <summary>
        /// Looks up the registered module whose runtime type is exactly Module; FirstOrDefault
        /// gives null when no such instance is in Instances.
        /// </summary>
        public static AbstractModule Instance
        {
            get
            {
                return Instances.FirstOrDefault(item => item.GetType() == typeof(Module));
            }
        }

        private AbstractViewModel _currentViewModel;
        public override AbstractViewModel CurrentViewModel
        {
            get
            {
                return _currentViewModel;
            }
            protected set
            {
                // Assigning the same reference again returns early, so no PropertyChanged is
                // raised and bound views are not refreshed.
                if (_currentViewModel == value)
                {
                    return;
                }

                _currentViewModel = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// One command model per module instance; the constructor subscribes to its commands, and
        /// the ServiceCommandModel override exposes it to the base class.
        /// </summary>
        private readonly EClaimCommandsModel _serviceCommandModel = new EClaimCommandsModel();

        public override AbstractServiceModel ServiceCommandModel
        {
            get
            {
                return _serviceCommandModel;
            }
        }

        public override Type StartMethodsType
        {
            get
            {
                return typeof(StartMethods);
            }
        }
        public override string ViewTemplateAddress
        {
            get
            {
                return ResourceHelper.ViewTemplateAddress;
            }
        }
        #endregion
        public Module(string name)
            : base(name)
        {
            WindowIcon = new BitmapImage(new Uri("pack://application:,,,/eClaim;component/Resources/Images/Icons/eclaims-icon.png", UriKind.RelativeOrAbsolute));
            TitleImage = new BitmapImage(new Uri("/eClaim;component/Resources/Images/Icons/eclaims-icon-white.png", UriKind.Relative));
            ToolbarImage = new BitmapImage(new Uri("/eClaim;component/Resources/Images/Icons/eclaim-grey.png", UriKind.Relative));
            ToolbarSelectedImage = new BitmapImage(new Uri("/eClaim;component/Resources/Images/Icons/eclaims-icon.png", UriKind.Relative));
            // Three handler groups: create commands open a new window, value commands replace the
            // invoice list view, and system commands open settings or the audit trail.
            foreach (var command in _serviceCommandModel.CreateCommands)
            {
                command.Executed += CreateCommand_Executed;
            }
            foreach (var command in _serviceCommandModel.Commands)
            {
                command.Executed += ValueCommand_Executed;
            }
            foreach (var command in _serviceCommandModel.SystemCommands)
            {
                command.Executed += SystemCommand_Executed;
            }
        }

        public override void Initialize(ITableOfContentViewModelManager tableOfContentViewModelManager)
        {
            base.Initialize(tableOfContentViewModelManager);

            bool showSettingsFirst = false;

            // The context lives only for these three checks and is disposed before any command is
            // chosen.
            using (UniversalCPRContext dbContext = new UniversalCPRContext())
            {
                // Any() guards First() against an empty table, and only the first Business_Center
                // row's organization name is considered.
                bool isBusinessCenterWithValidEclaimsOrgname = dbContext.Business_Center.Any() && !string.IsNullOrEmpty(dbContext.Business_Center.First().eClaimsOrganizationName);
                bool isEclaimsProviderRegistrationsExist = dbContext.eClaimsProviderRegistrations.Any();
                var isEclaimsServicecodeExist = dbContext.ServiceCodes.Any(item => item.ServiceCodesGroup.Type == "eClaims");

                // && binds tighter than ||, so settings come first for "sa" or "admin" when both
                // org name and registrations are missing, or when no eClaims service code exists.
                // Example: admin, org name set, no registrations, codes present gives false ||
                // false, so settings are not forced.
                showSettingsFirst = (CommonData.User.UserName == "sa" || CommonData.User.UserName == "admin") && (!isBusinessCenterWithValidEclaimsOrgname && !isEclaimsProviderRegistrationsExist || !isEclaimsServicecodeExist);
            }

            // System commands are matched by casting their Label to SystemOparations; a null
            // result means no Settings command, and the default command is used.
            var settingsCommand = ServiceCommandModel.SystemCommands.FirstOrDefault(item => (EClaimCommandsModel.SystemOparations)item.Label == EClaimCommandsModel.SystemOparations.Settings);
            // Returning here leaves CurrentCommand unset, so at start only one of the two
            // selections is made.
            if (showSettingsFirst == true && settingsCommand != null)
            {
                ServiceCommandModel.CurrentSystemCommand = settingsCommand;
                return;
            }

            // Defaults to the Adjudicated list; if no command's Label equals that value,
            // CurrentCommand becomes null.
            ServiceCommandModel.CurrentCommand = ServiceCommandModel.Commands.FirstOrDefault(item => item.Label.Equals(EClaimCommandsModel.InvoiceStatus.Adjudicated));
        }

        public override void Deinitialize()
        {
            // The base runs first, then the view is disposed and both selections are cleared,
            // leaving the module as before Initialize.
            base.Deinitialize();

            CurrentViewModel?.Dispose();
            CurrentViewModel = null;
            ServiceCommandModel.CurrentCommand = null;
            ServiceCommandModel.CurrentSystemCommand = null;
        }

        /// <summary>
        /// Decides whether a navigation may go on. It is true when there is no menu, no inner view,
        /// or the inner view is in idle state. Otherwise the user is asked whether to discard
        /// changes, and only Yes gives true.
        /// </summary>
        private bool IsProceedFurtherProcess()
        {
            // The manager supplies the discard prompt's text and header; without a manager no
            // prompt is possible, so navigation is allowed.
            AbstractViewModel menu = ViewModelManager as AbstractViewModel;
            if (menu == null)
            {
                return true;
            }

            if ((CurrentViewModel as HyperlinkMenuViewModel)?.CurrentViewModel == null)
            {
                return true;
            }

            if (((HyperlinkMenuViewModel)CurrentViewModel).CurrentViewModel.State == TableOfContentsViewModel.ViewModelState.idle)
            {
                return true;
            }

            // The modal prompt blocks until answered; any answer other than Yes keeps the current
            // view and its edits.
            var messageBoxResult = System.Windows.MessageBox.Show(menu.DiscardChangesMessage, menu.DiscardChangesHeader, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        private void CreateCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // The owner window is read before the prompt so it can own both the patient search
            // dialog and the new window.
            var ownerWindow = ((IHyperlinkMenuViewModelManager)ViewModelManager)?.OwnerWindow;
            if (!IsProceedFurtherProcess())
            {
                return;
            }

            // Runs only after the user agreed to discard; a busy inner view's edits are dropped
            // through its DiscardCommand before the new window opens.
            if ((CurrentViewModel as HyperlinkMenuViewModel)?.CurrentViewModel != null &&
                ((HyperlinkMenuViewModel)CurrentViewModel).CurrentViewModel.State != TableOfContentsViewModel.ViewModelState.idle)
            {
                ((HyperlinkMenuViewModel)CurrentViewModel).CurrentViewModel.DiscardCommand.Execute(null);
            }

            SearchPatientsDialog dialog = new SearchPatientsDialog { Owner = ownerWindow };
            // The sending command's Label selects the document type, and with it the create view
            // model built below.
            EClaimCommandsModel.DocumentType docType = (EClaimCommandsModel.DocumentType)((LabeledModelCommand)sender).Label;
            // The factory returns null when nothing should open, and the ?. then skips Show if no
            // window comes back.
            ownerWindow.CreateSeparateWindow((window) =>
            {
                switch (docType)
                {
                    case EClaimCommandsModel.DocumentType.Invoice:
                        {
                            // Invoice and Pred both need a patient first; a null Result means the
                            // search was cancelled, so no view model is built.
                            dialog.ShowDialog();
                            if (dialog.Result == null)
                            {
                                return null;
                            }
                            return new EClaimCreateViewModel(window, ViewModelManager, dialog.Result);
                        }
                    case EClaimCommandsModel.DocumentType.Pred:
                        {
                            dialog.ShowDialog();
                            if (dialog.Result == null)
                            {
                                return null;
                            }
                            return new EClaimPredCreateViewModel(window, ViewModelManager, dialog.Result);
                        }
                    case EClaimCommandsModel.DocumentType.Batch:
                        {
                            // A batch needs no patient, so the dialog created above is never shown
                            // in this case.
                            return new EClaimBatchCreateViewModel(window, ViewModelManager);
                        }
                    default:
                        {
                            return null;
                        }
                }
            })?.Show();
        }

        private void ValueCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // On refusal the value selection is cleared through BeginInvoke, deferred until the
            // current dispatch completes so the reset is not overwritten by the selection still in
            // progress.
            if (!IsProceedFurtherProcess())
            {
                ((IHyperlinkMenuViewModelManager)ViewModelManager).Dispatcher.BeginInvoke(new Action(() => ServiceCommandModel.CurrentCommand = null));
                return;
            }

            (CurrentViewModel as HyperlinkMenuViewModel)?.CurrentViewModel?.Locker?.Unlock();
            (CurrentViewModel as HyperlinkMenuViewModel)?.CurrentViewModel?.ModificationListener?.StopListening();

            // The inner view was unlocked and its modification listener stopped just above, before
            // the whole view is disposed; the system selection is then cleared so only the value
            // command stays selected.
            CurrentViewModel?.Dispose();
            CurrentViewModel = null;
            ServiceCommandModel.CurrentSystemCommand = null;

            // e.Argument carries the InvoiceStatus; Batch and PaymentApplied get their own views,
            // and any other status, such as Adjudicated, builds the invoice list with that status.
            EClaimCommandsModel.InvoiceStatus value = (EClaimCommandsModel.InvoiceStatus)e.Argument;
            switch (value)
            {
                case EClaimCommandsModel.InvoiceStatus.Batch:
                    {
                        CurrentViewModel = new EClaimBatchesViewModel(((IHyperlinkMenuViewModelManager)ViewModelManager)?.OwnerWindow, ViewModelManager);
                        break;
                    }
                case EClaimCommandsModel.InvoiceStatus.PaymentApplied:
                    {
                        CurrentViewModel = new PaymentAppliedViewModel(((IHyperlinkMenuViewModelManager)ViewModelManager)?.OwnerWindow, ViewModelManager);
                        break;
                    }
                default:
                    {
                        CurrentViewModel = new EClaimInvoicesViewModel(((IHyperlinkMenuViewModelManager)ViewModelManager)?.OwnerWindow, ViewModelManager, value);
                        break;
                    }
            }
        }

        private void SystemCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Selects by the current system command rather than e.Argument; while Settings is
            // selected and its inner view is not idle, the call returns without prompting and the
            // view stays as it is.
            if (((EClaimCommandsModel.SystemOparations)ServiceCommandModel.CurrentSystemCommand.Label) == EClaimCommandsModel.SystemOparations.Settings)
            {
                if ((CurrentViewModel as HyperlinkMenuViewModel)?.CurrentViewModel != null &&
                    ((HyperlinkMenuViewModel)CurrentViewModel).CurrentViewModel.State != TableOfContentsViewModel.ViewModelState.idle)
                {
                    return;
                }
            }

            // On refusal the Settings command is reselected through the dispatcher, so the
            // highlighted command matches the settings view that remains.
            if (!IsProceedFurtherProcess())
            {
                ((IHyperlinkMenuViewModelManager)ViewModelManager).Dispatcher.BeginInvoke(new Action(() => ServiceCommandModel.CurrentSystemCommand = ServiceCommandModel.SystemCommands.FirstOrDefault(item => (EClaimCommandsModel.SystemOparations)item.Label == EClaimCommandsModel.SystemOparations.Settings)));
                return;
            }

            // The user agreed to discard, so the busy inner view's DiscardCommand drops its edits
            // before disposal.
            if ((CurrentViewModel as HyperlinkMenuViewModel)?.CurrentViewModel != null &&
                    ((HyperlinkMenuViewModel)CurrentViewModel).CurrentViewModel.State != TableOfContentsViewModel.ViewModelState.idle)
            {
                ((HyperlinkMenuViewModel)CurrentViewModel).CurrentViewModel.DiscardCommand.Execute(null);
            }

            CurrentViewModel?.Dispose();
            CurrentViewModel = null;
            // Clearing the value selection keeps only the system command selected, mirroring the
            // value handler.
            ServiceCommandModel.CurrentCommand = null;

            // Only Settings and AuditTrail build a view; any other operation leaves
            // CurrentViewModel null.
            switch ((EClaimCommandsModel.SystemOparations)e.Argument)
            {
                case EClaimCommandsModel.SystemOparations.Settings:
                    {
                        CurrentViewModel = new EClaimsHyperlinkMenuViewModel(((IHyperlinkMenuViewModelManager)ViewModelManager)?.OwnerWindow, ViewModelManager);
                        break;
                    }
                case EClaimCommandsModel.SystemOparations.AuditTrail:
                    {
                        CurrentViewModel = new AuditTrailViewModel(((IHyperlinkMenuViewModelManager)ViewModelManager)?.OwnerWindow, ViewModelManager);
                        break;
                    }
            }
        }

        private void ValueCommandMenuStateChanged()
        {
            ServiceCommandModel.CurrentCommand = null;
        }

        private void SettingsCommandMenuStateChanged()
        {
            ServiceCommandModel.CurrentSystemCommand = ServiceCommandModel.SystemCommands.FirstOrDefault(item => (EClaimCommandsModel.SystemOparations)item.Label == EClaimCommandsModel.SystemOparations.Settings);
        }
    }
}
