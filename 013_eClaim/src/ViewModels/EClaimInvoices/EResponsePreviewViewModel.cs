/*
 * Loads an eClaims response by its message id, together with the invoice or predetermination it
 * answers, and turns them into a `Response` model that a preview window binds to and that report
 * templates print or export. The constructor wires the print, email and copy commands and then
 * calls `Refresh`, which runs `OnRefresh`. `OnRefresh` queries the database on a background task
 * and posts the results to the dispatcher thread. There `_invoice`, `_predetermination` and
 * `_predItems` are set before `GetResponse` builds `ResponseData`. The print and email handlers
 * map `ResponseData.TypeOfEob` to a report template, so they depend on that load having finished
 * first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Client.Base.Models;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using eClaim.Models;
using eClaim.Resources;
using eClaim.Stimulsoft;
using Stimulsoft.Report;
using Veldenia.Models;

namespace eClaim.ViewModels.EClaimInvoices
{
    /// <summary>
    /// Bindable state is held in dependency properties, and `OnRefresh` sets them on the dispatcher
    /// thread. The private fields below are fixed at construction or filled during the load.
    /// </summary>
    public class EResponsePreviewViewModel : SeparateWindowViewModel
    {
        #region Public Properties
        /// <summary>
        /// Added to the header panel by the constructor. Its handler opens the template matching
        /// `TypeOfEob` through `ReportManager.OpenReport` and shows an error for any other code.
        /// </summary>
        public IconModelCommand PrintCommand { get; } = new IconModelCommand
        {
            Name = "Print Results",
            Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/Blue/print-blue.png", UriKind.Relative))
        };

        /// <summary>
        /// Not added to the header panel here. Its handler builds the report with `CreateReport`
        /// and passes it to `PrintWithWpf` rather than opening it.
        /// </summary>
        public IconModelCommand PrintNoShowReportCommand { get; } = new IconModelCommand
        {
            Name = "Print",
            Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/Blue/print-blue.png", UriKind.Relative))
        };

        /// <summary>
        /// Added to the header panel before `PrintCommand`, so it appears first. Its handler
        /// exports the current report to PDF and starts an external sender process.
        /// </summary>
        public IconModelCommand SendReportCommand { get; } = new IconModelCommand
        {
            Name = "Email",
            Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/Blue/send-blue.png", UriKind.Relative))
        };

        /// <summary>
        /// Copies `ResponseData.InsuranceCompanyClaimId` to the clipboard and switches
        /// `TooltipCopy` to confirm it.
        /// </summary>
        public ModelCommand CopyNumberCommand { get; } = new ModelCommand();

        /// <summary>
        /// True only on the explanation-of-benefits path of `GetResponse`. The rejection path and
        /// both fill methods set it to false.
        /// </summary>
        public bool IsResponseWithEoB
        {
            get { return (bool) GetValue(IsResponseWithEoBProperty); }
            set { SetValue(IsResponseWithEoBProperty, value); }
        }

        /// <summary>
        /// Copied from `_isInvoice` on the dispatcher thread just before `GetResponse` runs. Until
        /// then it holds the dependency-property default of false, so every branch on it in
        /// `GetResponse` and the description helpers relies on that order.
        /// </summary>
        public bool IsInvoice
        {
            get { return (bool) GetValue(IsInvoiceProperty); }
            set { SetValue(IsInvoiceProperty, value); }
        }

        /// <summary>
        /// Set from the invoice's `TPName` or the predetermination's `EHC1CompanyName` before
        /// `GetResponse` copies it into `ResponseData.InsuranceCompanyName`.
        /// </summary>
        public string InsuranceCompanyName
        {
            get { return (string) GetValue(InsuranceCompanyNameProperty); }
            set { SetValue(InsuranceCompanyNameProperty, value); }
        }

        /// <summary>
        /// Receives one of the six description constants, chosen from the request kind and the
        /// response type in `GetResponse`.
        /// </summary>
        public string StatusDescription
        {
            get { return (string) GetValue(StatusDescriptionProperty); }
            set { SetValue(StatusDescriptionProperty, value); }
        }

        public string Status
        {
            get { return (string) GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        /// <summary>
        /// Replaced by a new `Response` on every `GetResponse` call. The description helpers read
        /// its `TypeOfEob`, so they must only run after it is assigned.
        /// </summary>
        public eClaim.Models.Response ResponseData
        {
            get { return (eClaim.Models.Response)GetValue(ResponseDataProperty); }
            set { SetValue(ResponseDataProperty, value); }
        }

        /// <summary>
        /// Starts as "Copy" from the metadata default and becomes "ID copied" after a copy. Nothing
        /// in this class sets it back.
        /// </summary>
        public string TooltipCopy
        {
            get { return (string) GetValue(TooltipCopyProperty); }
            set { SetValue(TooltipCopyProperty, value); }
        }

        /// <summary>
        /// A null metadata argument leaves the type default: false for the bool properties and null
        /// for the string and `Response` ones.
        /// </summary>
        public static readonly DependencyProperty IsResponseWithEoBProperty =
            DependencyProperty.Register("IsResponseWithEoB", typeof(bool), typeof(EResponsePreviewViewModel), null);

        public static readonly DependencyProperty IsInvoiceProperty =
            DependencyProperty.Register("IsInvoice", typeof(bool), typeof(EResponsePreviewViewModel), null);

        public static readonly DependencyProperty InsuranceCompanyNameProperty =
            DependencyProperty.Register("InsuranceCompanyName", typeof(string), typeof(EResponsePreviewViewModel), null);

        public static readonly DependencyProperty StatusDescriptionProperty =
            DependencyProperty.Register("StatusDescription", typeof(string), typeof(EResponsePreviewViewModel), null);

        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register("Status", typeof(string), typeof(EResponsePreviewViewModel), null);

        public static readonly DependencyProperty ResponseDataProperty =
            DependencyProperty.Register("ResponseData", typeof(eClaim.Models.Response), typeof(EResponsePreviewViewModel), null);

        /// <summary>
        /// Unlike the others, this one registers a default value so the copy tooltip has text
        /// before any copy.
        /// </summary>
        public static readonly DependencyProperty TooltipCopyProperty =
            DependencyProperty.Register("TooltipCopy", typeof(string), typeof(EResponsePreviewViewModel), new PropertyMetadata("Copy"));
        #endregion

        #region Private fields
        /// <summary>
        /// Matched against `eClaimsResponses.MessageId` in `OnRefresh`, and the first match is
        /// used.
        /// </summary>
        private readonly string _messageId;
        /// <summary>
        /// One key for both kinds of request. It is used with `InvoceGeneralInfoes.Find` for
        /// invoices, and with `PaperWorks.Find` and `OCFGoodsAndServices.ReportID` for
        /// predeterminations. It also appears in the window title and in the email folder and file
        /// names.
        /// </summary>
        private readonly double _invoiceId;
        /// <summary>
        /// Fixed at construction. It decides which record `OnRefresh` loads and which name the
        /// email file gets, while `IsInvoice` mirrors it for the UI-thread code.
        /// </summary>
        private readonly bool _isInvoice;
        /// <summary>
        /// Assigned on the dispatcher thread in `OnRefresh`. `GetResponse` and the helpers
        /// dereference it without null checks whenever `IsInvoice` is true.
        /// </summary>
        private InvoceGeneralInfo _invoice;
        /// <summary>
        /// Assigned with `_invoice` in `OnRefresh`. It is dereferenced without checks whenever
        /// `IsInvoice` is false.
        /// </summary>
        private PaperWork _predetermination;
        /// <summary>
        /// Starts empty so lookups on it have a list to search, and is replaced by the loaded
        /// predetermination items in `OnRefresh`.
        /// </summary>
        private List<OCFGoodsAndService> _predItems = new List<OCFGoodsAndService>();
        /// <summary>
        /// If `TypeOfEOB` is in this list, every lookup in `GetResponse` and the description
        /// helpers takes `DescriptionFr` or `eClaimsServiceCodeDisplayNameFr` instead of the
        /// English text. For example "PREDFR" selects French, while "PRED" selects English.
        /// </summary>
        private readonly List<string> _responseCodeFr = new List<string> { "EOBFR", "ACKFR", "REJCLAIMFR", "PREDACKFR", "PREDFR", "REJPREDFR" };
        private List<string> _responseCode = new List<string> { "EOB", "ACK", "REJCLAIM", "PREDACK", "PRED", "REJPRED" };
        /// <summary>
        /// Response types that take the acknowledgement path. On that path the rows are rebuilt
        /// from the stored request instead of from the response items.
        /// </summary>
        private readonly List<string> _responseCodeAck = new List<string> { "ACK", "PREDACK", "ACKFR", "PREDACKFR" };
        /// <summary>
        /// Response types that still list response items but set `IsResponseWithEoB` to false and
        /// use a rejection description.
        /// </summary>
        private readonly List<string> _responseCodeReject = new List<string> { "REJCLAIM", "REJCLAIMFR", "REJPRED", "REJPREDFR" };
        #endregion

        #region Private constants
        private const string Completed = "completed";
        private const string StatusCode = "AR";
        /// <summary>
        /// These texts are assigned to `StatusDescription` by `GetResponse`, with one invoice
        /// variant and one predetermination variant for each kind of response.
        /// </summary>
        private const string ExplanationOfBenefits = "Explanation of Benefits";
        private const string PredeterminationExplanationOfBenefits = "Predetermination Explanation of Benefits";
        private const string RejectionNotice = "Rejection Notice";
        private const string PredeterminationRejectionNotice = "Predetermination Rejection Notice";
        private const string ClaimAcknowlegement = "Claim Acknowledgement";
        private const string PredeterminationAcknowlegement = "Predetermination Acknowledgement";
        private const string French = "French";
        #endregion

        /// <summary>
        /// `responseMessageId` picks the response, `invoiceId` and `isInvoice` pick the request
        /// record it belongs to, and the base class receives the owner window and the
        /// table-of-contents manager.
        /// </summary>
        public EResponsePreviewViewModel(Window ownerWindow, 
            ITableOfContentViewModelManager tableOfContentViewModelViewManager, string responseMessageId, 
            double invoiceId, bool isInvoice
        ) 
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            // The dictionary and template names must be set before `GetViewModelTemplate` reads
            // them further down.
            TemplatesResourceDictionary = "EClaimInvoices/EResponsePreviewView.xaml";
            ViewTemplate = "EResponsePreviewViewTemplate";
            // A double id formats without decimals when it is whole, so 1234 gives "Claim No 1234
            // " followed by `CommonData.LoggedInInformation`.
            WindowTitle = string.Format("Claim No {0} {1}", invoiceId, CommonData.LoggedInInformation);
            HeaderTitle = "Successfully Delivered";

            // These fields are assigned before `Refresh` at the end, because the background load
            // in `OnRefresh` reads them.
            _messageId = responseMessageId;
            _invoiceId = invoiceId;
            // Each handler is subscribed once here. The commands are instance properties, so
            // handlers do not pile up across windows.
            PrintCommand.Executed += PrintCommand_Executed;
            PrintNoShowReportCommand.Executed += PrintNoShowReportCommand_Executed;
            SendReportCommand.Executed += SendReportCommandOnExecuted;
            CopyNumberCommand.Executed += CopyNumberCommand_Executed;

            DiscardCommand.Name = "Close";

            _isInvoice = isInvoice;

            HeaderPanelCommands.Add(SendReportCommand);
            HeaderPanelCommands.Add(PrintCommand);

            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

            // Starts the asynchronous load. Until `OnRefresh` posts its results, `ResponseData` is
            // null and the print handlers fall into their unknown-type branches.
            Refresh(SearchObject);
        }

        #region Private functions
        /// <summary>
        /// Builds `ResponseData` from the response and the request record, then fills its rows.
        /// `response` may be null, and most reads guard it with `?.`, falling back to request
        /// values. `_invoice` or `_predetermination` must already be set for the current
        /// `IsInvoice` value. The lookup lists map stored codes to English or French descriptions.
        /// </summary>
        private void GetResponse(eClaimsResponse response, 
            IEnumerable<EClaimsLicensingBody> licBody, 
            IEnumerable<EClaimsConstant> relationshipToPolicyHolderList,
            IEnumerable<EClaimsConstant> personalRelationshipTypes,
            IEnumerable<EClaimsConstant> policyTypes, 
            IEnumerable<EClaimsConstant> relationshipCodes,
            IEnumerable<ServiceCode> serviceCodes)
        {
            EClaimsConstant relationshipToPolicyHolder, personalRelationshipType;
            string serviceRenderedLocation;

            if (IsInvoice)
            {
                if (!string.IsNullOrEmpty(_invoice.EHCInvoice.EClaimsEHCInvoice.ProviderLicensingBodyId))
                {
                    licBody.FirstOrDefault(item => item.ID == int.Parse(_invoice.EHCInvoice.EClaimsEHCInvoice.ProviderLicensingBodyId));
                }

                // The response's relationship code is preferred. When the response has none, the
                // code stored on the request is looked up instead. If the list has no match, the
                // result is null.
                relationshipToPolicyHolder = !string.IsNullOrEmpty(response?.PolicyRelationshipToPolicyHolder) 
                    ? relationshipToPolicyHolderList.FirstOrDefault(item => item.Value == response?.PolicyRelationshipToPolicyHolder) 
                    : relationshipToPolicyHolderList.FirstOrDefault(item => item.Value == _invoice.EHCInvoice.EClaimsEHCInvoice.EHC1RelationshipToPolicyHolder);
                personalRelationshipType = !string.IsNullOrEmpty(response?.PolicyPersonalRelationshipType) 
                    ? personalRelationshipTypes.FirstOrDefault(item => item.Value == response?.PolicyPersonalRelationshipType) 
                    : personalRelationshipTypes.FirstOrDefault(item => item.Value == _invoice.EHCInvoice.EClaimsEHCInvoice.EHC1PersonalRelationshipType);
                // The service location always comes from the request, never from the response.
                serviceRenderedLocation = _invoice.EHCInvoice.EClaimsEHCInvoice.ServiceRenderedLocation;
            }
            else
            {
                if (!string.IsNullOrEmpty(_predetermination.EClaimsPred.ProviderLicensingBodyId))
                {
                    licBody.FirstOrDefault(item => item.ID == int.Parse(_predetermination.EClaimsPred.ProviderLicensingBodyId));
                }

                relationshipToPolicyHolder = !string.IsNullOrEmpty(response?.PolicyRelationshipToPolicyHolder)
                    ? relationshipToPolicyHolderList.FirstOrDefault(item => item.Value == response?.PolicyRelationshipToPolicyHolder) 
                    : relationshipToPolicyHolderList.FirstOrDefault(item => item.Value == _predetermination.EClaimsPred.EHC1RelationshipToPolicyHolder);
                personalRelationshipType = !string.IsNullOrEmpty(response?.PolicyPersonalRelationshipType)
                    ? personalRelationshipTypes.FirstOrDefault(item => item.Value == response?.PolicyPersonalRelationshipType)
                    : personalRelationshipTypes.FirstOrDefault(item => item.Value == _predetermination.EClaimsPred.EHC1PersonalRelationshipType);
                serviceRenderedLocation = _predetermination.EClaimsPred.ServiceRenderedLocation;
            }

            // Stays empty when no relationship-to-policy-holder entry was found.
            var patientRelationshipToPatientName = string.Empty;

            if (relationshipToPolicyHolder != null)
            {
                if (_responseCodeFr.Contains(response?.TypeOfEOB))
                {
                    // For "FAMDEP" the personal relationship type carries the specific wording, so
                    // its description is used. For example, FAMDEP paired with a matched personal
                    // type shows that type's text, and it is null if none matched.
                    patientRelationshipToPatientName = relationshipToPolicyHolder.Value == "FAMDEP" 
                        ? personalRelationshipType?.DescriptionFr 
                        : relationshipToPolicyHolder.DescriptionFr;
                }
                else
                {
                    patientRelationshipToPatientName = relationshipToPolicyHolder.Value == "FAMDEP" 
                        ? personalRelationshipType?.Description 
                        : relationshipToPolicyHolder.Description;
                }
            }

            // A missing certificate number becomes an empty string, so `PolicyMemberId` can fall
            // back to it without yielding null.
            var idCert = IsInvoice ? _invoice.EHCInvoice.IDCertNo ?? "" : _predetermination.EClaimsPred.EHC1IDCertNo ?? "";

            // These request-side values are used only when the response lacks its own policy or
            // member data. Null name parts concatenate as empty text, so first name "Ann" with no
            // last name gives "Ann ".
            var requestGroupPolicyNumber = IsInvoice ? _invoice.EHCInvoice.PGroupNo : _predetermination.EClaimsPred.EHC1PGroupNo;
            var requestPoliceType = IsInvoice ? _invoice.EHCInvoice.EClaimsEHCInvoice.PolicyType : _predetermination.EClaimsPred.PolicyType;
            var requestMemberName = IsInvoice ? _invoice.EHCInvoice.ClaimantFirstName + " " + _invoice.EHCInvoice.ClaimantLastName : _predetermination.EClaimsPred.EHC1ClaimantFirstName + " " + _predetermination.EClaimsPred.EHC1ClaimantLastName;
            // Policy reads "number (type description)", taking the response policy and type when
            // present and the request group number and type otherwise; an unmatched type gives
            // "G100 ()". `PolicyMember` falls back to the request name when the response holder
            // names are both empty. Dates pass through `DateFromString`. A missing payment date
            // shows "Unavailable", or "Indisponible" for French types. Payee fields are filled
            // only for invoices, and "PROVORG" uses the organization name. `InvoiceNumber` uses
            // `InvoiceId` or `ReportId` depending on the request kind.
            ResponseData = new eClaim.Models.Response
            {
                Acknowledgment = response?.AdjudicatedInvoiceStatus,
                StatusCode = response?.AdjudicationResultCode,
                ProviderName = IsInvoice ? _invoice.EHCInvoice.EClaimsEHCInvoice.ProviderFistName + " " + _invoice.EHCInvoice.EClaimsEHCInvoice.ProviderLastName : _predetermination.EClaimsPred.ProviderFistName + " " + _predetermination.EClaimsPred.ProviderLastName,
                ProviderLicenseId = IsInvoice ? _invoice.EHCInvoice.ANumber : _predetermination.EClaimsPred.CasePlan.ANumber,
                ServiceLocationId = IsInvoice ? _invoice.EHCInvoice.EClaimsEHCInvoice.ProviderWIN : _predetermination.EClaimsPred.ProviderWIN,
                InsuranceCompanyClaimId = response?.InsuranceCompanyClaimId,
                Policy = _responseCodeFr.Contains(response?.TypeOfEOB) ? string.IsNullOrEmpty(response?.InsuranceCompanyPolicy) 
                        ? $"{requestGroupPolicyNumber} ({policyTypes.FirstOrDefault(item => item.Value == requestPoliceType)?.DescriptionFr})" 
                        : $"{response?.InsuranceCompanyPolicy} ({policyTypes.FirstOrDefault(item => item.Value == response?.InsuranceCompanyPolicyType)?.DescriptionFr})" : string.IsNullOrEmpty(response?.InsuranceCompanyPolicy) 
                        ? $"{requestGroupPolicyNumber} ({policyTypes.FirstOrDefault(item => item.Value == requestPoliceType)?.Description})" 
                        : $"{response?.InsuranceCompanyPolicy} ({policyTypes.FirstOrDefault(item => item.Value == response?.InsuranceCompanyPolicyType)?.Description})",
                PolicyMemberId = string.IsNullOrEmpty(response?.InsuranceCompanyMemberId) ? idCert : response?.InsuranceCompanyMemberId,
                PolicyMember = string.IsNullOrEmpty(response?.PolicyHolderFirstName + response?.PolicyHolderLastName) ? requestMemberName : response.PolicyHolderFirstName + " " + response.PolicyHolderLastName,
                PolicyMemberDateOfBirth = DateFromString(response?.PolicyHolderDateOfBirth),
                Patient = response?.PatientFirstName + " " + response?.PatientLastName,
                PatientDateOfBirth = DateFromString(response?.PatientDateOfBirth),
                PatientRelationshipToMember = patientRelationshipToPatientName,
                DependentId = IsInvoice ? _invoice.EHCInvoice.eClaimsEHC1PatientId : _predetermination.EClaimsPred.EHC1PatientId,
                InvoiceNumber = IsInvoice ? response?.InvoiceId : response?.ReportId,
                DateSubmitted = IsInvoice ? $"{_invoice.InvoiceSentDate:yyyy-MM-dd}" : $"{_predetermination.SentDate:yyyy-MM-dd}",
                ExpectedPaymentDate = string.IsNullOrEmpty(response?.PaymentDate) 
                    ? (_responseCodeFr.Contains(response?.TypeOfEOB) ? "Indisponible" : "Unavailable") 
                    : DateFromString(response?.PaymentDate),
                PayeeType = string.IsNullOrEmpty(response?.PayeeType) 
                    ? null 
                    : _responseCodeFr.Contains(response?.TypeOfEOB) 
                        ? relationshipCodes.FirstOrDefault(item => item.Value == response?.PayeeType).DescriptionFr 
                        : relationshipCodes.FirstOrDefault(item => item.Value == response?.PayeeType).Description,
                PayeeName = IsInvoice ? (response?.PayeeType == "PROVORG" ? response?.PayeeOrganization.Trim() : response?.PayeeFirstName + " " + response?.PayeeLastName).Trim() : null,
                PayeeAddress = IsInvoice ? (response?.PayeeStreet + " " + response?.PayeeCity + " " + response?.PayeeState + " " + response?.PayeePostalCode).Trim() : null,
                Notes = response?.Notes,
                IssueList = response?.eClaimsResponseCauseds.Select(item => item.IssueDetails).ToArray(),
                InsuranceCompanyName = InsuranceCompanyName,
                TypeOfEob = response?.TypeOfEOB,
                ServiceRenderedLoaction = serviceRenderedLocation
            };

            // Three-way split on `TypeOfEob`. Acknowledgement codes go to the else branch,
            // rejection codes get a rejection notice, and everything else, including null or
            // unknown codes, is treated as an explanation of benefits.
            if (!_responseCodeAck.Contains(ResponseData.TypeOfEob))
            {
                if (!_responseCodeReject.Contains(ResponseData.TypeOfEob))
                {
                    IsResponseWithEoB = true;
                    StatusDescription = IsInvoice ? ExplanationOfBenefits : PredeterminationExplanationOfBenefits;
                }
                else
                {
                    IsResponseWithEoB = false;
                    StatusDescription = IsInvoice ? RejectionNotice : PredeterminationRejectionNotice;
                }

                // Concatenation with a null `PaymentAmt` leaves just "$".
                ResponseData.TotalPaidAmt = "$" + response?.PaymentAmt;

                // The total is summed from the response rows rather than read from the response.
                // Commas are turned into dots and the text is parsed as en-CA, so "12,50" counts
                // as 12.5. A row whose amount is empty or unparsable is still listed but adds
                // nothing.
                var totalSubmitted = 0.0;
                if (response != null)
                {
                    foreach (var responseItem in response.eClaimsResponseItems.OrderBy(i => i.ItemOrder))
                    {
                        double submitted;
                        if (!string.IsNullOrEmpty(responseItem.SubmittedAmt)
                            && double.TryParse(responseItem.SubmittedAmt.Replace(",", "."), NumberStyles.Any,
                                CultureInfo.CreateSpecificCulture("en-CA"), out submitted))
                        {
                            totalSubmitted += submitted;
                        }

                        // Date and description are resolved from the matching request item by
                        // `ItemOrder`. The submitted amount is blank when missing, while the paid
                        // amount always gets a "$" prefix.
                        ResponseData.Items.Add(
                            new ResponseItem()
                            {
                                Date = GetItemDate(responseItem),
                                ServiceDescription = GetItemDescription(responseItem, serviceCodes),
                                SubmittedAmt = string.IsNullOrEmpty(responseItem.SubmittedAmt) ? string.Empty : "$" + responseItem.SubmittedAmt,
                                EligibleAmt = responseItem.EligibleAmt,
                                DedactibleAmt = responseItem.Deductible,
                                PayableAt = responseItem.PayableAt,
                                PaidAmt = "$" + responseItem.PaidAmt,
                                Note = responseItem.Note
                            });
                    }
                }

                // `C2` uses the current culture, so a sum of 62.5 prints as two-decimal currency,
                // for example "$62.50".
                ResponseData.TotalSubmitted = $"{totalSubmitted:C2}";
            }
            else
            {
                // Acknowledgements list what was sent. The invoice path reads `_invoice` items and
                // the predetermination path reads `_predItems`.
                if (IsInvoice)
                {
                    StatusDescription = ClaimAcknowlegement;
                    FillSubmittedItems(serviceCodes);
                }
                else
                {
                    StatusDescription = PredeterminationAcknowlegement;
                    FillPredSubmittedItems(serviceCodes);
                }
            }
        }

        /// <summary>
        /// Recomputes each invoice line with taxes for display, while the total comes from
        /// `InvoiceTotal` rather than from these rows. `ResponseData` must already exist, because
        /// the description helper reads its `TypeOfEob`.
        /// </summary>
        private void FillSubmittedItems(IEnumerable<ServiceCode> serviceCodes)
        {
            IsResponseWithEoB = false;
            foreach (var item in _invoice.InvoiceItemDetails.OrderBy(i => i.ItemOrder))
            {
                // GST and PST are percentages of `ItemAmount`, and null or zero rates add nothing.
                // For example, amount 100 with GST 5 and PST 7 gives 100 + 5 + 7 = 112, shown as
                // "$112.00".
                var gst = ((item.GST ?? 0) > 0 ? (item.ItemAmount * item.GST) / 100 : 0);
                var pst = ((item.PST ?? 0) > 0 ? (item.ItemAmount * item.PST) / 100 : 0);
                var itemAmount = item.ItemAmount + gst + pst;

                ResponseData.Items.Add(new ResponseItem()
                {
                    Date = $"{item?.ItemDate:MM/dd/yyyy}",
                    ServiceDescription = GetRequestItemDescription(item, serviceCodes),
                    SubmittedAmt = $"{itemAmount:C2}"
                });
            }

            ResponseData.TotalSubmitted = $"{_invoice.InvoiceTotal:C2}";
        }

        /// <summary>
        /// Same tax arithmetic as `FillSubmittedItems`, applied to the predetermination goods and
        /// services. Rows carry no date, and the total comes from `PlanTotal`.
        /// </summary>
        private void FillPredSubmittedItems(IEnumerable<ServiceCode> serviceCodes)
        {
            IsResponseWithEoB = false;
            foreach (var item in _predItems.OrderBy(i => i.ItemOrder))
            {
                var gst = ((item.GST ?? 0) > 0 ? (item.ItemAmount * item.GST) / 100 : 0);
                var pst = ((item.PST ?? 0) > 0 ? (item.ItemAmount * item.PST) / 100 : 0);
                var itemAmount = item.ItemAmount + gst + pst;

                ResponseData.Items.Add(new ResponseItem()
                {
                    ServiceDescription = GetRequestPredItemDescription(item, serviceCodes),
                    SubmittedAmt = $"{itemAmount:C2}"
                });
            }

            ResponseData.TotalSubmitted = $"{_predetermination.PlanTotal:C2}";
        }

        /// <summary>
        /// Resolves the display name for the item's service code in the language of `TypeOfEob`,
        /// falling back to the raw code. For hourly items it appends the duration in minutes.
        /// </summary>
        private string GetRequestPredItemDescription(OCFGoodsAndService predItem,
            IEnumerable<ServiceCode> serviceCodes)
        {
            var itemServiceCode = _responseCodeFr.Contains(ResponseData.TypeOfEob)
                ? serviceCodes.FirstOrDefault(code => code.ServiceCode1 == predItem.ItemServiceCode)
                    ?.eClaimsServiceCodeDisplayNameFr
                : serviceCodes.FirstOrDefault(code => code.ServiceCode1 == predItem.ItemServiceCode)
                    ?.eClaimsServiceCodeDisplayName;

            if (string.IsNullOrEmpty(itemServiceCode))
            {
                itemServiceCode = predItem.ItemServiceCode;
            }

            // `ItemBaseUnit` is taken as hours, with null counting as 0. For example, 1.5 becomes
            // 90 and the text "CODE - 90 min", while 0.25 becomes "CODE - 15 min".
            var minutes = Math.Round((predItem.ItemBaseUnit ?? 0) * 60, MidpointRounding.ToEven);
            string unit = predItem.ItemMeasure == "hr"
                ? $"{(int) minutes} min"
                : string.Empty;

            return !string.IsNullOrEmpty(unit) ? itemServiceCode + " - " + unit : itemServiceCode;
        }

        /// <summary>
        /// Invoice-item counterpart of `GetRequestPredItemDescription`, using the same name lookup,
        /// raw-code fallback and hourly minute suffix.
        /// </summary>
        private string GetRequestItemDescription(InvoiceItemDetail invoiceItem, IEnumerable<ServiceCode> serviceCodes)
        {
            var itemServiceCode = _responseCodeFr.Contains(ResponseData.TypeOfEob)
                ? serviceCodes.FirstOrDefault(code => code.ServiceCode1 == invoiceItem.ItemServiceCode)
                    ?.eClaimsServiceCodeDisplayNameFr
                : serviceCodes.FirstOrDefault(code => code.ServiceCode1 == invoiceItem.ItemServiceCode)
                    ?.eClaimsServiceCodeDisplayName;

            if (string.IsNullOrEmpty(itemServiceCode))
            {
                itemServiceCode = invoiceItem.ItemServiceCode;
            }

            var minutes = Math.Round((invoiceItem.ItemBaseUnit ?? 0) * 60, MidpointRounding.ToEven);
            string unit = invoiceItem.ItemMeasure == "hr"
                ? $"{(int) minutes} min"
                : string.Empty;

            return !string.IsNullOrEmpty(unit) ? itemServiceCode + " - " + unit : itemServiceCode;
        }

        /// <summary>
        /// Description for a response row. The service name comes from the response's code, and the
        /// minute suffix comes from the request item with the same `ItemOrder`, compared as text.
        /// </summary>
        private string GetItemDescription(eClaimsResponseItem responseItem, IEnumerable<ServiceCode> serviceCode)
        {
            var itemServiceCode = _responseCodeFr.Contains(ResponseData.TypeOfEob) 
                ? serviceCode.FirstOrDefault(code => code.ServiceCode1 == responseItem.ItemServiceCode)?.eClaimsServiceCodeDisplayNameFr 
                : serviceCode.FirstOrDefault(code => code.ServiceCode1 == responseItem.ItemServiceCode)?.eClaimsServiceCodeDisplayName;

            if (string.IsNullOrEmpty(itemServiceCode))
            {
                itemServiceCode = responseItem.ItemServiceCode;
            }

            // Rows with reason code "3.3.1" get the name alone, before any request item is looked
            // up.
            if (responseItem.AdjudicationReasonCode == "3.3.1") return itemServiceCode;

            if (IsInvoice)
            {
                var item = _invoice.InvoiceItemDetails.FirstOrDefault(i => $"{i.ItemOrder}" == responseItem.ItemOrder);
                // A response row with no matching invoice item gets an empty description rather
                // than the service name.
                if (item == null) return string.Empty;
                var minutes = Math.Round((item.ItemBaseUnit ?? 0) * 60, MidpointRounding.ToEven);
                var unit = item.ItemMeasure == "hr" 
                    ? $"{(int)minutes} min" 
                    : string.Empty;
                
                return !string.IsNullOrEmpty(unit) ? itemServiceCode + " - " + unit : itemServiceCode;
            }

            // Predetermination path: the same matching against `_predItems`, with the same empty
            // result when no item shares the `ItemOrder`.
            var predItem = _predItems.FirstOrDefault(i => $"{i.ItemOrder}" == responseItem.ItemOrder);
            if (predItem == null) return string.Empty;
            var diffPred = Math.Round((predItem.ItemBaseUnit ?? 0) * 60, MidpointRounding.ToEven);
            var unitPred = predItem.ItemMeasure == "hr" 
                ? $"{(int)diffPred} min" 
                : string.Empty;
            
            return !string.IsNullOrEmpty(unitPred) ? itemServiceCode + " - " + unitPred : itemServiceCode;
        }

        /// <summary>
        /// Predetermination rows have no date. Invoice rows take the date of the request item whose
        /// `ItemOrder` text matches, or an empty string when none does.
        /// </summary>
        private string GetItemDate(eClaimsResponseItem responseItem)
        {
            if (!IsInvoice) return string.Empty;

            var item = _invoice.InvoiceItemDetails.FirstOrDefault(i => $"{i.ItemOrder}" == responseItem.ItemOrder);
            if (item != null)
            {
                return $"{item?.ItemDate:yyyy-MM-dd}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads a compact date string: four digits of year, two of month, then two of day. It
        /// returns it with dashes and ignores anything past the eighth character. Null, short,
        /// non-numeric or impossible dates end in the catch and give an empty string.
        /// </summary>
        private static string DateFromString(string date)
        {
            try
            {
                var year = int.Parse(date.Substring(0, 4));
                var month = int.Parse(date.Substring(4, 2));
                var day = int.Parse(date.Substring(6, 2));
                var dt = new DateTime(year, month, day);

                return dt.ToString("yyyy-MM-dd");
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads `ResponseData` directly, so it depends on the load having finished.
        /// </summary>
        private void CopyNumberCommand_Executed(object sender, DoWorkEventArgs e)
        {
            Clipboard.SetText(ResponseData.InsuranceCompanyClaimId);
            TooltipCopy = "ID copied";
        }

        private void PrintCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Each response type and its FR twin share a case, and the FR code picks the French
            // template. A null `ResponseData` or an unrecognized type reaches the default error
            // message.
            switch (ResponseData?.TypeOfEob)
            {
                case "ACK":
                case "ACKFR":
                    ReportManager.OpenReport(ResponseData.TypeOfEob == "ACKFR" ? "ClaimACKFR.mrt" :  "ClaimACKReport.mrt", "ResponseData", ResponseData, OwnerWindow, true);
                    break;
                case "EOB":
                case "EOBFR":
                    ReportManager.OpenReport(ResponseData.TypeOfEob == "EOBFR" ? "ClaimEOBFR.mrt" :  "ClaimEOBReport.mrt", "ResponseData", ResponseData, OwnerWindow, true);
                    break;
                case "REJCLAIM":
                case "REJCLAIMFR":
                    ReportManager.OpenReport(ResponseData.TypeOfEob == "REJCLAIMFR" ? "ClaimREJFR.mrt" : "ClaimREJReport.mrt", "ResponseData", ResponseData, OwnerWindow, true);
                    break;
                case "PREDACK":
                case "PREDACKFR":
                    ReportManager.OpenReport(ResponseData.TypeOfEob == "PREDACKFR" ? "PredACKFR.mrt" :  "PredACKReport.mrt", "ResponseData", ResponseData, OwnerWindow, true);
                    break;
                case "PRED":
                case "PREDFR":
                    ReportManager.OpenReport(ResponseData.TypeOfEob == "PREDFR" ? "PredEOBFR.mrt" : "PredEOBReport.mrt", "ResponseData", ResponseData, OwnerWindow, true);
                    break;
                case "REJPRED":
                case "REJPREDFR":
                    ReportManager.OpenReport(ResponseData.TypeOfEob == "REJPREDFR" ? "PredREJFR.mrt" :  "PredREJReport.mrt", "ResponseData", ResponseData, OwnerWindow, true);
                    break;
                default:
                    CommonData.ErrorMessage("Response cannot be printed", "Error");
                    break;
            }
        }

        /// <summary>
        /// Exports the current report to a PDF in a per-request temp folder, then hands that folder
        /// to an external sender process. Any exception is shown in a message box.
        /// </summary>
        private void SendReportCommandOnExecuted(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            // The folder name is "i" or "p" plus the id, so invoice 1234 uses `_SendEmail\i1234`
            // under the temp path, and predetermination 1234 uses `p1234`.
            var eClaimsBroadcastFolder = Path.Combine(Path.GetTempPath(), "_SendEmail",
                $"{(_isInvoice ? "i" : "p")}{_invoiceId}");
            var filePath = Path.Combine(eClaimsBroadcastFolder, $"eClaim Response on {(_isInvoice ? "Invoice" : "Predetermination")} {_invoiceId}.pdf");
            try
            {
                // The folder is wiped and recreated, so only the freshly exported PDF is in it
                // when the sender reads the folder.
                if (Directory.Exists(eClaimsBroadcastFolder))
                {
                    Directory.Delete(eClaimsBroadcastFolder, true);
                }
                
                Directory.CreateDirectory(eClaimsBroadcastFolder);

                GetReport().ExportDocument(StiExportFormat.Pdf, filePath);

                if (File.Exists(filePath))
                {
                    // The arguments carry the database connection details for the selected server
                    // and database, the command name `SendEClaimsResponse`, the id, the quoted
                    // folder path and an invoice flag.
                    var arguments =
                        $" sa YOUR_DB_PASSWORD \"{CommonData.SelectedDbDescription.ServerName}\" \"{CommonData.SelectedDbDescription.DatabaseName}\"" +
                        $" SendEClaimsResponse {_invoiceId} \"{eClaimsBroadcastFolder}\" {(_isInvoice ? "true" : "false")}";
                    Process.Start(Path.Combine("C:\\Program Files\\Pelterel\\Universal CPR\\", "DaltaVel\\eBroadcast.exe"), arguments);
                }
                else
                {
                    // When the export produced no file, the user is told and the empty folder is
                    // removed.
                    CommonData.ErrorMessage($"Not founded file {Path.GetFileName(filePath)}!", $"Send eClaim Response on {(_isInvoice ? "Invoice" : "Predetermination")}");
                    Directory.Delete(eClaimsBroadcastFolder, true);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Same template mapping as `PrintCommand_Executed`, built with `CreateReport`. There is no
        /// default case, so an unknown type or null `ResponseData` leaves `report` null and nothing
        /// is printed.
        /// </summary>
        private void PrintNoShowReportCommand_Executed(object sender, DoWorkEventArgs e)
        {
            StiReport report = null;
            switch (ResponseData?.TypeOfEob)
            {
                case "ACK":
                case "ACKFR":
                    report =ReportManager.CreateReport(ResponseData.TypeOfEob == "ACKFR" ? "ClaimACKFR.mrt" :  "ClaimACKReport.mrt", "ResponseData", ResponseData);
                    break;
                case "EOB":
                case "EOBFR":
                    report = ReportManager.CreateReport(ResponseData.TypeOfEob == "EOBFR" ? "ClaimEOBFR.mrt" :  "ClaimEOBReport.mrt", "ResponseData", ResponseData);
                    break;
                case "REJCLAIM":
                case "REJCLAIMFR":
                    report = ReportManager.CreateReport(ResponseData.TypeOfEob == "REJCLAIMFR" ? "ClaimREJFR.mrt" : "ClaimREJReport.mrt", "ResponseData", ResponseData);
                    report.Print();
                    break;
                case "PREDACK":
                case "PREDACKFR":
                    report = ReportManager.CreateReport(ResponseData.TypeOfEob == "PREDACKFR" ? "PredACKFR.mrt" :  "PredACKReport.mrt", "ResponseData", ResponseData);
                    break;
                case "PRED":
                case "PREDFR":
                    report = ReportManager.CreateReport(ResponseData.TypeOfEob == "PREDFR" ? "PredEOBFR.mrt" : "PredEOBReport.mrt", "ResponseData", ResponseData);
                    break;
                case "REJPRED":
                case "REJPREDFR":
                    report = ReportManager.CreateReport(ResponseData.TypeOfEob == "REJPREDFR" ? "PredREJFR.mrt" :  "PredREJReport.mrt", "ResponseData", ResponseData);
                    break;
            }
            
            report?.PrintWithWpf();
        }

        /// <summary>
        /// Same template mapping again, through `ReportManager.GetReport`, for the email export. It
        /// returns null for a null `ResponseData` or an unrecognized type.
        /// </summary>
        private StiReport GetReport()
        {
            StiReport report = null;
            switch (ResponseData?.TypeOfEob)
            {
                case "ACK":
                case "ACKFR":
                    report =ReportManager.GetReport(ResponseData.TypeOfEob == "ACKFR" ? "ClaimACKFR.mrt" :  "ClaimACKReport.mrt", "ResponseData", ResponseData);
                    break;
                case "EOB":
                case "EOBFR":
                    report = ReportManager.GetReport(ResponseData.TypeOfEob == "EOBFR" ? "ClaimEOBFR.mrt" :  "ClaimEOBReport.mrt", "ResponseData", ResponseData);
                    break;
                case "REJCLAIM":
                case "REJCLAIMFR":
                    report = ReportManager.GetReport(ResponseData.TypeOfEob == "REJCLAIMFR" ? "ClaimREJFR.mrt" : "ClaimREJReport.mrt", "ResponseData", ResponseData);
                    break;
                case "PREDACK":
                case "PREDACKFR":
                    report = ReportManager.GetReport(ResponseData.TypeOfEob == "PREDACKFR" ? "PredACKFR.mrt" :  "PredACKReport.mrt", "ResponseData", ResponseData);
                    break;
                case "PRED":
                case "PREDFR":
                    report = ReportManager.GetReport(ResponseData.TypeOfEob == "PREDFR" ? "PredEOBFR.mrt" : "PredEOBReport.mrt", "ResponseData", ResponseData);
                    break;
                case "REJPRED":
                case "REJPREDFR":
                    report = ReportManager.GetReport(ResponseData.TypeOfEob == "REJPREDFR" ? "PredREJFR.mrt" :  "PredREJReport.mrt", "ResponseData", ResponseData);
                    break;
            }

            return report;
        }

        #endregion

        /// <summary>
        /// Loads everything on a background task and returns any exception it threw. Before each
        /// query it checks `DbContext.Disposing`, so a closing window stops the load early. In that
        /// case nothing is posted to the dispatcher and `ResponseData` stays unset.
        /// </summary>
        protected override async Task<Exception> OnRefresh(object search)
        {
            var getSynchronizationContextTask = new Task(() =>
            {
                if(DbContext.Disposing) return;
                // Only service codes whose group type is "eClaims" take part in the description
                // lookups.
                var serviceCodes = DbContext.ServiceCodes.Where(service => service.ServiceCodesGroup.Type == "eClaims").ToList();

                if(DbContext.Disposing) return;
                // When no response has this message id, `response` is null and `GetResponse`
                // relies on its request-side fallbacks.
                var response = DbContext.eClaimsResponses.FirstOrDefault(i => i.MessageId == _messageId);

                if(DbContext.Disposing) return;
                InvoceGeneralInfo invoiceTask = null;
                PaperWork predTask = null;
                List<OCFGoodsAndService> predItemsTask = new List<OCFGoodsAndService>();
                // Only one kind of request record is loaded, so either `invoiceTask` or the
                // predetermination pair stays at its initial value.
                if (_isInvoice)
                    invoiceTask = DbContext.InvoceGeneralInfoes.Find(_invoiceId);
                else
                {
                    predTask = DbContext.PaperWorks.Find(_invoiceId);
                    
                    if(DbContext.Disposing) return;
                    // Predetermination items are keyed by `ReportID`, which shares its value with
                    // the predetermination's own id.
                    predItemsTask = DbContext.OCFGoodsAndServices.Where(item => item.ReportID == _invoiceId).ToList();

                    if(DbContext.Disposing) return;
                }

                if (_isInvoice && invoiceTask != null)
                {
                    var t = invoiceTask.EHCInvoice.EClaimsEHCInvoice;
                }

                if (!_isInvoice && predTask != null)
                {
                    var m = predTask.EClaimsPred;
                }

                // These lookup lists are filtered from the in-memory `CommonData.DbConstants` by
                // constant name rather than queried from `DbContext`.
                var relationshipToPolicyHolderList = eClaim.Resources.CommonData.DbConstants
                    .Where(cons => cons.Name == "RELATIONSHIP_TO_POLICY_HOLDER")
                    .ToList();
                var personalRelationshipTypes = eClaim.Resources.CommonData.DbConstants
                    .Where(cons => cons.Name == "PERSONAL_RELATIONSHIP_TYPE").ToList();
                var relationshipCodes = eClaim.Resources.CommonData.DbConstants
                    .Where(cons => cons.Name == "RELATIONSHIP_CODE")
                    .ToList();
                var policyTypes = eClaim.Resources.CommonData.DbConstants
                    .Where(cons => cons.Name == "POLICY_TYPE").ToList();
                if(DbContext.Disposing) return;
                var licBody = DbContext.EClaimsLicensingBodies.ToList();

                if(DbContext.Disposing) return;
                // Dependency properties must be set on the thread that owns this object, so the
                // results are passed to the dispatcher. The callback sets `IsInvoice` and the
                // record fields first, then `InsuranceCompanyName`, which `GetResponse` copies,
                // and calls `OnLoaded` last.
                Dispatcher.BeginInvoke(new Action<IEnumerable<ServiceCode>, IEnumerable<EClaimsConstant>, 
                    eClaimsResponse, InvoceGeneralInfo, 
                    IEnumerable<EClaimsLicensingBody>, IEnumerable<EClaimsConstant>, 
                    IEnumerable<EClaimsConstant>, IEnumerable<EClaimsConstant>,
                    PaperWork, bool, IEnumerable<OCFGoodsAndService>>(
                    (serviceCodesArg, relationshipCodeArg, responseArg, 
                        invoiceArg, licBodyArg, relationshipToPolicyHolderListArg,
                            personalRelationshipTypesArg, policyTypesArg, predArg, isInvoiceArg, predItemsArg) =>
                    {
                        IsInvoice = isInvoiceArg;
                        _invoice = invoiceArg;
                        _predetermination = predArg;
                        _predItems = predItemsArg.ToList();
                        InsuranceCompanyName = _isInvoice ? _invoice.EHCInvoice.TPName : _predetermination.EClaimsPred.EHC1CompanyName;
                        GetResponse(responseArg, licBodyArg, relationshipToPolicyHolderListArg,
                            personalRelationshipTypesArg, policyTypesArg, relationshipCodeArg, serviceCodesArg);
                        
                        OnLoaded();
                    }), serviceCodes, relationshipCodes, response, 
                    invoiceTask, licBody, relationshipToPolicyHolderList, personalRelationshipTypes, 
                    policyTypes, predTask, _isInvoice, predItemsTask);
            });
            getSynchronizationContextTask.Start();
            // `WhenAny` on a single task waits for it without rethrowing, and the fault comes back
            // as the inner exception. `BeginInvoke` only queues the callback, so the task can
            // finish before `GetResponse` runs, and errors thrown there surface on the dispatcher
            // rather than in this return value.
            await Task.WhenAny(getSynchronizationContextTask);

            return getSynchronizationContextTask.Exception?.InnerException;
        }
    }
}
