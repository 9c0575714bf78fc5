/*
 * Shows a stored predetermination read-only, with two extra actions: opening the response preview
 * and asking the service to restore the response. The constructor goes through the shared
 * protected constructor with the preview template and builds the read-only panels. Only then does
 * it start the load, so the data lands in the state that EClaimPredEditViewModel prepares. Both
 * actions read Predetermination.EClaimsPred, which is set once that load reaches the UI thread.
 */
using System;
using Client.Base.Extensions;
using System.ComponentModel;
using System.Text;
using System.Windows;
using Client.Base.ViewModels;
using eClaim.Dialogs;
using eClaim.Models;
using eClaim.Requests;
using eClaim.ViewModels.AbstractLayer;
using GeneralLogInfrastructure;
using UniversalInfrastructure.Communication.EClaimsProcess;

namespace eClaim.ViewModels.EClaimInvoices
{
    /// <summary>
    /// Read-only predetermination: the stored request is loaded as for editing and shown with the
    /// read-only panels; the response can be previewed, and restored from the service.
    /// </summary>
    public class EClaimPredPreviewViewModel : EClaimPredEditViewModel
    {
        /// <summary>
        /// The base always gets preview mode (true), so no charge row is added and the header uses
        /// the preview title.
        /// </summary>
        public EClaimPredPreviewViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, double predId, bool isOnlyPreview = false, string submitValidError = "")
            : base(ownerWindow, tableOfContentViewModelViewManager, predId, true, submitValidError, "EClaimInvoices/EclaimPredPreviewView.xaml", "EclaimPredPreviewViewTemplate")
        {
            WindowTitle = "Predetermination " + Resources.CommonData.LoggedInInformation;
            PredInfoReadOnly = new PredInfoReadOnlyViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            PolicyInfoReadOnly = new PolicyInfoReadOnlyViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            PredMedicalPlanInfoReadOnly = new PredMedicalPlanInfoReadOnlyViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            PredItemsInfoReadOnly = new PredItemsInfoReadOnlyViewModel<AbstractEclaimViewModel>(null, TableOfContentViewModelManager, this);
            PreviewEOBCommand.Executed += PreviewEOBCommand_Executed;
            RestoreResponseCommand.Executed += RestoreResponseCommand_Executed;
            if (Resources.CommonData.eClaimsUserRole.PreviewDocumentAuditLog)
                HeaderPanelCommands.Add(ViewLogCommand);
            HeaderPanelCommands.Add(PreviewEOBCommand);
            HeaderPanelCommands.Add(RestoreResponseCommand);
            // Set for every user, as in the edit screen's read-only case.
            IsSaveAsDraftOrDiscard = true;
            Refresh(SearchObject);
        }

        public PredInfoReadOnlyViewModel<AbstractEclaimViewModel> PredInfoReadOnly { get; }

        public PolicyInfoReadOnlyViewModel<AbstractEclaimViewModel> PolicyInfoReadOnly { get; }

        public PredMedicalPlanInfoReadOnlyViewModel<AbstractEclaimViewModel> PredMedicalPlanInfoReadOnly { get; }

        public PredItemsInfoReadOnlyViewModel<AbstractEclaimViewModel> PredItemsInfoReadOnly { get; }

        private void PreviewEOBCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // The response is opened by the stored ResponseMessageId together with PredId.
            OwnerWindow.CreateSeparateWindow(window =>
                new EResponsePreviewViewModel(window, TableOfContentViewModelManager, Predetermination.EClaimsPred.ResponseMessageId, PredId, false))?.Show();
        }

        private async void RestoreResponseCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // The prior state is kept so the finally block can restore it whether the request
            // succeeds or fails.
            var stateHolder = State;
            State = ViewModelState.busy;
            try
            {
                // The restore is requested by PredId and the predetermination's MessageId, under
                // the restoring progress heading.
                var response = await ViewModelRequest.Request<RestorePredeterminationResponseCommand>(OwnerWindow, SubmissionProgressDialog.Headings.restoring,
                    PredId, Predetermination.EClaimsPred.MessageId);
                // The three error texts are joined in order; StringBuilder skips null parts, so
                // when all are absent the trimmed text is empty and counts as success.
                var errors = new StringBuilder();
                errors.Append(response.SubmittionErrors);
                errors.Append(response.ChannelError);
                errors.Append(response.ExceptionMessage);
                // The category is switched to Add before logging and stays that way afterwards,
                // replacing the Change category set by the base constructor.
                GeneralLogCategory = GeneralLogManager.LogCategories.Add;
                LogManager.AddItemToLog("PaperWork", $"{PredId}", GeneralLogCategory, EClaimCommandsModel.NewClaimName,
                    string.IsNullOrEmpty(errors.ToString().Trim()) ? $"Pred No {PredId} is {LogAction}" : $"Pred No {PredId} is not {LogAction}");
                // The trimmed error text, empty on success, goes to ProcessingRequestCommand with
                // the returned invoice ID.
                ProcessingRequestCommand(response.InvoiceId, errors.ToString().Trim());
            }
            catch (Exception ex)
            {
                // Request failures are shown as a predetermination error instead of escaping this
                // async void handler.
                Resources.CommonData.ErrorMessage(ex, Resources.ErrorMessageAddresser.Predetermination);
            }
            finally
            {
                State = stateHolder;
            }
        }
    }
}
