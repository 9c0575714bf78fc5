/*
 * Holds the entry points for launches that open one eClaims screen straight away. Each one takes a
 * window type and string arguments, sets the application's ShutdownMode to suit the launch, and
 * either builds a window around a SimplifiedMainViewModel or creates a view model without a window
 * and acts in its Loaded handler. The report and invoice entry points first look up the header by
 * document id and request type, and show an error and shut down when it is missing.
 */
using System;
using System.Linq;
using System.Windows;
using Client.Base.Models;
using Client.Base.ViewModels;
using eClaim.Models;
using eClaim.Resources;
using eClaim.ViewModels;
using eClaim.ViewModels.EClaimInvoices;
using Veldenia.Models;

namespace eClaim.SpecialStart
{
    public static class StartMethods
    {
        #region Special Start Messages

        /// <summary>
        /// Request type value for predeterminations. A header with any other request type is
        /// treated as a claim.
        /// </summary>
        public const string PredeterminationType = "Pred";
        public const string InvoiceType = "Claim";

        #endregion

        #region Delegates

        /// <summary>
        /// Prints the stored response for a document and then exits. No window is created and
        /// windowType is not read.
        /// </summary>
        public static void OpenResponseReport(Type windowType, string invoiceId, string documentType)
        {
            var application = Application.Current;

            // With OnExplicitShutdown the process keeps running while no window is open, so it
            // exits only through the Shutdown calls below.
            application.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            eClaimInvoiceAndPredeterminationHeader invoiceHeader;
            using (UniversalCPRContext context = new UniversalCPRContext())
            {
                // Only headers that already have a ResponseId match, so an unanswered document
                // ends up in the not-found branch.
                invoiceHeader =
                    context.eClaimInvoiceAndPredeterminationHeaders.FirstOrDefault(item => item.DocumentId == invoiceId && item.RequestType == documentType && item.ResponseId != null);
            }

            if (invoiceHeader == null)
            {
                CommonData.ErrorMessage("Response for invoice № " + invoiceId + " not found", "Not found");
                application.Shutdown();
                return;
            }

            // invoiceId must parse as a number here, or double.Parse throws FormatException.
            var eBenefitPlanId = double.Parse(invoiceId);

            // For example, a request type of "Pred" gives isClaim false, and "Claim" gives true.
            bool isClaim = invoiceHeader.RequestType != PredeterminationType;

            var eResponsePreviewViewModel = new EResponsePreviewViewModel(null, null, invoiceHeader.ResponseId, eBenefitPlanId, isClaim);

            // The steps wait for Loaded because ResponseData is only checked after the view model
            // has loaded.
            eResponsePreviewViewModel.Loaded += (sender, e) =>
                                                {
                                                    // Printing is skipped when no response data was
                                                    // loaded. The viewer check below then finds no
                                                    // viewer and shuts down.
                                                    if (eResponsePreviewViewModel.ResponseData != null)
                                                    {
                                                        eResponsePreviewViewModel.PrintCommand.Execute(null);
                                                    }
                                                    // Looks for an open report viewer window. None means
                                                    // printing did not open one, so the process exits at
                                                    // once; otherwise it exits when that viewer closes.
                                                    var viewer = Application.Current.Windows.OfType<global::Stimulsoft.Report.Viewer.StiWpfViewerWindow>().FirstOrDefault();
                                                    if (viewer == null)
                                                    {
                                                        application.Shutdown();
                                                    }
                                                    else
                                                    {
                                                        viewer.Closed += (senderR, eR) =>
                                                                         {
                                                                             application.Shutdown();
                                                                         };
                                                    }
                                                };
        }

        /// <summary>
        /// Same lookup as OpenResponseReport, but shows the preview inside a new window of
        /// windowType, whose closing ends the process.
        /// </summary>
        public static void OpenPreviewResponseReport(Type windowType, string invoiceId, string docymentType)
        {
            var application = Application.Current;

            application.ShutdownMode = ShutdownMode.OnMainWindowClose;

            eClaimInvoiceAndPredeterminationHeader invoiceHeader;
            using (UniversalCPRContext context = new UniversalCPRContext())
            {
                invoiceHeader =
                    context.eClaimInvoiceAndPredeterminationHeaders.FirstOrDefault(item => item.DocumentId == invoiceId && item.RequestType == docymentType && item.ResponseId != null);
            }

            if (invoiceHeader == null)
            {
                CommonData.ErrorMessage("Response for invoice № " + invoiceId + " not found", "Not found");
                application.Shutdown();
                return;
            }

            var eBenefitPlanId = double.Parse(invoiceId);

            bool isClaim = invoiceHeader.RequestType != PredeterminationType;

            // windowType must have a parameterless constructor and produce a Window that
            // implements IMainViewModelContainer, or the later cast or Show fails.
            var window = Activator.CreateInstance(windowType) as Window;

            var mainViewModel = new SimplifiedMainViewModel(window);

            mainViewModel.CurrentViewModel = new EResponsePreviewViewModel(window, mainViewModel, invoiceHeader.ResponseId, eBenefitPlanId, isClaim);

            ((IMainViewModelContainer)window).ViewModel = mainViewModel;

            // MainWindow must be set before Show for OnMainWindowClose to end the process when
            // this window closes.
            application.MainWindow = window;
            application.MainWindow.Show();

        }

        /// <summary>
        /// Opens one invoice or predetermination in edit or preview mode by running the command of
        /// a list view model that has no window. The process ends when the last window opened from
        /// it closes.
        /// </summary>
        public static void OpenEditOrPreviewInvoice(Type windowType, string invoiceId, string docymentType)
        {
            var application = Application.Current;

            application.ShutdownMode = ShutdownMode.OnLastWindowClose;


            eClaimInvoiceAndPredeterminationHeader invoiceHeader;

            using (UniversalCPRContext context = new UniversalCPRContext())
            {
                // Unlike the report entry points, headers without a ResponseId also match, so
                // drafts can be opened.
                invoiceHeader = context.eClaimInvoiceAndPredeterminationHeaders.FirstOrDefault(item => item.DocumentId == invoiceId && item.RequestType == docymentType);
            }


            if (invoiceHeader == null)
            {
                CommonData.ErrorMessage("Response for invoice № " + invoiceId + " not found", "Not found");
                application.Shutdown();
                return;
            }

            // Adjudicated is the fallback for a submitted document whose replied status is neither
            // "Successfully Delivered" nor "Void".
            EClaimCommandsModel.InvoiceStatus invoiceStatus = EClaimCommandsModel.InvoiceStatus.Adjudicated;
            if (invoiceHeader.DocumentStatus == 0)
            { 
                // With a DocumentStatus of 0, "Submission Failed" gives SubmissionFailed and any
                // other replied status gives Drafts.
                invoiceStatus = invoiceHeader.RepliedStatus == "Submission Failed"
                                    ? EClaimCommandsModel.InvoiceStatus.SubmissionFailed
                                    : EClaimCommandsModel.InvoiceStatus.Drafts;

            }
            else
            {
                if (invoiceHeader.RepliedStatus == "Successfully Delivered")
                {
                    invoiceStatus = EClaimCommandsModel.InvoiceStatus.Submitted;
                }
                else if (invoiceHeader.RepliedStatus == "Void")
                {
                    invoiceStatus = EClaimCommandsModel.InvoiceStatus.Void;
                }
            }

            // Window and owner are null, and the last argument is true, unlike the false passed by
            // OpenInvoices.
            var mainWindowViewModel = new EClaimInvoicesViewModel(null, null, invoiceStatus, true);
            // The header found above is handed to EditOrPreviewCommand once the view model has
            // loaded.
            mainWindowViewModel.Loaded += (sender, e) =>
                                                {
                                                    
                                                    mainWindowViewModel.EditOrPreviewCommand.Execute(invoiceHeader);
                                                };
        }

        /// <summary>
        /// Opens the invoice list for the status named by the string argument.
        /// </summary>
        public static void OpenInvoices(Type windowType, string InvoiceStatus)
        {
            var application = Application.Current;

            // Enum.Parse is case-sensitive here, so the argument must match a member name exactly,
            // for example "Drafts". Any other text throws ArgumentException before a window is
            // created.
            EClaimCommandsModel.InvoiceStatus invoiceStatus = (EClaimCommandsModel.InvoiceStatus)Enum.Parse(typeof(EClaimCommandsModel.InvoiceStatus), InvoiceStatus);

            application.ShutdownMode = ShutdownMode.OnMainWindowClose;

            var window = Activator.CreateInstance(windowType) as Window;

            var mainViewModel = new SimplifiedMainViewModel(window);

            mainViewModel.CurrentViewModel = new EClaimInvoicesViewModel(window, mainViewModel, invoiceStatus, false);

            ((IMainViewModelContainer)window).ViewModel = mainViewModel;

            application.MainWindow = window;
            application.MainWindow.Show();
        }


        public static void OpenEClaimsHyperlinkSettings(Type windowType, string commandName)
        {
            var application = Application.Current;

            application.ShutdownMode = ShutdownMode.OnMainWindowClose;

            var window = Activator.CreateInstance(windowType) as Window;

            var mainViewModel = new SimplifiedMainViewModel(window);

            // The command name gets "Command" added, so "X" becomes "XCommand", which the
            // hyperlink menu view model receives as its command name.
            mainViewModel.CurrentViewModel = new EClaimsHyperlinkMenuViewModel(window, mainViewModel, $"{commandName}Command");

            ((IMainViewModelContainer)window).ViewModel = mainViewModel;

            application.MainWindow = window;
            application.MainWindow.Show();
        }

        #endregion
    }
}
