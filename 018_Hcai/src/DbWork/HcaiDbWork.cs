/*
 * Builds report models for previewing or printing claim forms from a data context, and keeps a raw
 * SQL connection that opens on first use for ad hoc queries. FillOcfReportModel picks a reader by
 * form type. The Form1 reader shown here loads the form row, its paperwork session and its
 * attendant-care line items, then computes weekly minutes, monthly hours and care benefits for
 * each part. Small helpers turn provider names into registration suffixes, category ids into names
 * and adjuster reason codes into text. Either query helper opens the connection on first use,
 * later calls share it, and Dispose closes it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Pelterel.HcaiPms.Client.Enums;
using Client.Base.Models;
using Hcai.Models;
using Hcai.Report.Model;
using Hcai.Report.Model.Form1;
using Hcai.Utils;
using Veldenia.Models;
using UniversalInfrastructure;

namespace Hcai.DbWork
{
    public partial class HcaiDbWork : IDisposable
    {
        /// <summary>
        /// The context every reader and helper queries; the connection getter casts it to
        /// UniversalCPR to read the connection string, so any other context type fails there with
        /// an invalid cast.
        /// </summary>
        public UniversalCPRContext DbContext { get; }
        public HcaiDbWork(UniversalCPRContext dbContext)
        {
            DbContext = dbContext;
        }

        /// <summary>
        /// Cached connection shared by ExecDataQuery and ExecNoDataQuery; it is null until first
        /// use and set back to null by Dispose.
        /// </summary>
        private SqlConnection _sqlConnection;
        /// <summary>
        /// Creates and opens the connection on first access and returns the same instance
        /// afterwards, so all raw queries run on one connection; after Dispose the next access
        /// creates a new one.
        /// </summary>
        private SqlConnection CurrSqlConnection
        {
            get
            {
                if (_sqlConnection == null)
                {
                    _sqlConnection = new SqlConnection(((UniversalCPR) DbContext).SqlConnectionString);
                    _sqlConnection.Open();
                }

                return _sqlConnection;
            }
        }

        public void Dispose()
        {
            // Nothing to close when no raw query ever ran.
            if (_sqlConnection == null) return;
            if (_sqlConnection.State != 0 || _sqlConnection.State != ConnectionState.Broken)
                try
                {
                    _sqlConnection.Close();
                }
                catch
                {
                    // sink
                }
            // Cleared even when Close failed, since close errors are swallowed above, so the next
            // CurrSqlConnection access builds and opens a fresh connection.
            _sqlConnection = null;
        }

        /// <summary>
        /// Runs a query and returns the result rows as an array, which is empty when the query
        /// yields none; the timeout is in seconds and exceptions reach the caller unchanged.
        /// </summary>
        private DataRow[] ExecDataQuery(string sql, int commandTimeout = 30)
        {
            using (var cmd = new SqlCommand(sql, CurrSqlConnection))
            {
                try
                {
                    cmd.CommandTimeout = commandTimeout;
                    var data = new DataTable();
                    using (var sqlDa = new SqlDataAdapter(cmd))
                    {
                        sqlDa.Fill(data);
                    }
                    return data.Rows.OfType<DataRow>().ToArray();
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs a statement that returns no rows and reports success as a bool: any exception, such
        /// as a timeout or SQL error, becomes false instead of being thrown.
        /// </summary>
        private bool ExecNoDataQuery(string sql, int commandTimeout = 30)
        {
            using (var cmd = new SqlCommand(sql, CurrSqlConnection))
            {
                try
                {
                    // ConnectionState.Closed is 0; this reopens a connection that was closed after
                    // the getter first opened it.
                    if (CurrSqlConnection.State == 0) //if closed
                    {
                        CurrSqlConnection.Open();
                    }
                    cmd.CommandTimeout = commandTimeout;
                    cmd.ExecuteNonQuery();
                    return true;
                }
                catch (Exception)
                {      
                    return false;
                }
            }
        }


        #region OCF Preview/Print

        public ReportOcfBase FillOcfReportModel(HcaiTableLineItem item)
        {
            // ToUpper makes the type match ignore case, so "ocf21b" and "OCF21B" take the same
            // branch.
            switch (item.OCFType.ToUpper())
            {
                case "OCF18":
                    return ReadDocOcf18(item);

                case "OCF23":
                    return ReadDocOcf23(item);

                case "OCF21B":
                    return ReadDocOcf21B(item);

                case "OCF21C":
                    return ReadDocOcf21C(item);

                case "FORM1":
                    return ReadDocForm1(item);
                default:
                    // Unknown form types yield null, so callers must handle a missing report.
                    return null;
            }
        }
        #endregion OCF Preview/Print
            
        /// <summary>
        /// Returns ", Reg # " plus a college registration number, or an empty string when none is
        /// found. A given number is used directly. Otherwise the provider name is split at commas,
        /// and its first part is compared with the staff first name and its second with the last
        /// name, both lowercased; the first matching resource is used.
        /// </summary>
        private string ProviderCollageRegSuffix(string providerName, string type, string number)
        {
            #region collage reg

            var regNum = number ?? string.Empty;
            if (string.IsNullOrEmpty(regNum))
            {
                var userNameParts = providerName.Split(new[] { "," }, StringSplitOptions.None).Select(n => n.Trim()).ToArray();
                var firstname = userNameParts.Length > 0 ? userNameParts[0].ToLower() : string.Empty;
                var lastname = userNameParts.Length > 1 ? userNameParts[1].ToLower() : string.Empty;
                var provider = DbContext.Resources.FirstOrDefault(r => r.Staff.last_name.ToLower() == lastname && r.Staff.first_name.ToLower() == firstname);
                if (provider == null)
                    return string.Empty;
                // Registration slots are checked in the order 1, 2, 3, and the first whose type
                // equals the requested type supplies the number; with no match regNum stays empty.
                if (provider.ColRegType1 == type)
                    regNum = provider.ColRegNo1;
                else if (provider.ColRegType2 == type)
                    regNum = provider.ColRegNo2;
                else if (provider.ColRegType3 == type)
                    regNum = provider.ColRegNo3;
            }
            // Gives an empty string rather than a bare label when no number is known.
            if (string.IsNullOrEmpty(regNum))
                return regNum;
            return ", Reg # " + regNum;
            #endregion  collage reg
        }

        private string MakePlanReference(string planType, string planNumber)
        {
            // Plan types shorter than five characters give no reference; otherwise the first five
            // characters are joined to the number with a dash.
            if (string.IsNullOrEmpty(planNumber) || planType.Length < 5)
                return string.Empty;
            return planType.Substring(0, 5) + "-" + planNumber;
        }

        /// <summary>
        /// A missing id and an unknown category both give an empty string rather than null.
        /// </summary>
        private string GetCategory(decimal? id)
        {
            if (!id.HasValue) return string.Empty;
            var category = DbContext.TTCategories.FirstOrDefault(c => c.CategoryID == id.Value);
            return category?.CategoryName ?? string.Empty;
        }

        private string GetTax(DateTime? ocfDate, double? gst, double? pst)
        {
            // Without an OCF date, tax is worked out for the current date and time.
            return TaxInfo.Create(ocfDate ?? DateTime.Now, gst, pst).ItemTaxID;
        }

        /// <summary>
        /// Joins code and description as "code-desc", so ("R1", "Late") gives "R1-Late"; without a
        /// code the description is returned alone. The third argument only takes part in the
        /// all-empty test, so a call where only it is set returns the plain description, which may
        /// be null or empty.
        /// </summary>
        private string GetAdjusterReason(string aAdjusterReasonCode, string aAdjusterReasonCodeDesc, string aAdjusterReasonOtherCodeDesc)
        {
            if (string.IsNullOrEmpty(aAdjusterReasonCode) && string.IsNullOrEmpty(aAdjusterReasonCodeDesc) && string.IsNullOrEmpty(aAdjusterReasonOtherCodeDesc))
                return string.Empty;
            var description = aAdjusterReasonCodeDesc;
            if (!string.IsNullOrEmpty(aAdjusterReasonCode))
                description = aAdjusterReasonCode + "-" + description;
            return description;
        }

        /// <summary>
        /// Returns null when no FORM1 row exists for the document id; the paperwork session is
        /// optional and only feeds the sent date and category.
        /// </summary>
        private ReportForm1 ReadDocForm1(HcaiTableLineItem ocfItem)
        {
            var form1 = DbContext.FORM1.FirstOrDefault(d => d.ReportID == ocfItem.OCFID);
            if (form1 == null) return null;
            var session = DbContext.PaperWorks.FirstOrDefault(p=>p.ReportID== ocfItem.OCFID);
            // Approved totals and costs are reported only for the two final-assessment statuses,
            // void included; other statuses show zero for them.
            bool isAssessment = (ocfItem.OCFStatus == (int)HcaiStatus.FinalAssessment || ocfItem.OCFStatus == (int)HcaiStatus.FinalAssessmentVoid);
            // SentDate falls back to DateTime.MinValue without a session or sent date, and
            // ClinicName falls back to "Unknown" when no business centre row exists; the middle
            // name is added to the applicant name only when present.
            var report = new ReportForm1
            {
                DocId = ocfItem.OCFID,
                OcfType = ocfItem.OCFType,
                OcfStatusId = ocfItem.OCFStatus,
                OcfStatus = HcaiStatusHelper.ToName((HcaiStatus)ocfItem.OCFStatus),
                StatusDate = ocfItem.StatusDate,
                SentDate = session?.SentDate != null ? session.SentDate.GetValueOrDefault() : DateTime.MinValue,
                LockStatus = ocfItem.LockStatus,
                DocumentDate = ocfItem.DocumentDate,
                ClinicName = DbContext.Business_Center.FirstOrDefault()?.BusinessName ?? "Unknown",
                Error = ocfItem.ErrorMsg,
                DaysDelayed = ocfItem.NumberOfDays?.ToString(),
                HcaiDocumentNumber = ocfItem.HCAINumber,
                Category = GetCategory(session?.CategoryID),
                CaseId = ocfItem.CaseID,
                ApplicantName = form1.CIFirstName + (!string.IsNullOrEmpty(form1.CIMiddleName)?(" " + form1.CIMiddleName):string.Empty) + " " + form1.CILastName,
                AdjusterName = form1.MVAAFirstName + " " + form1.MVAALastName,
                InsurerCompany = form1.MVAInsName,
                ApplicantClaim = form1.CIClaimNo,
                ApplicantPolicy = form1.CIPolicyNo,
                DateofLoss = form1.CIDOA,
                EobComments = form1.AR_EOB_EOBAdditionalComments
            };

            // Line items are grouped by part number and ordered by row order within each part,
            // giving one ServicePartInfo for each part present in the data; parts with no rows are
            // absent from ServicesParts.
            foreach (var partItems in DbContext.FORM1_Parts123.Where(p=>p.ReportID == ocfItem.OCFID).GroupBy(p=>p.gPartNo))
            {
                var part = partItems.Key;
                var formItems = partItems.OrderBy(p => p.gRowOrder).ToArray();
                var info = new ServicePartInfo { PartNumber = part, PartInfo = $"Part{part}: Attendant Care" };

                foreach (var formItem in formItems)
                {
                    var itemId = formItem.ACSItemID;
                    // The proposed weekly total is minutes times times per week, so 30 minutes 7
                    // times gives 210; approved values default to 0 when null and are truncated to
                    // int.
                    var item = new ServicePart
                    {
                        ACSItemID = itemId,
                        ServiceName = ServiceConvert.Form1Code2Name(itemId),
                        ProposedNumberOfMinutes = formItem.NumberOfMin,
                        ProposedTimesPerWeek = formItem.TxWeeks,
                        ProposedTotalMinutesPerWeek = formItem.NumberOfMin*formItem.TxWeeks,
                        ApprovedNumberOfMinutes = (int)(formItem.AttendantCareServices_Item_Approved_Minutes ?? 0),
                        ApprovedTimesPerWeek = (int)(formItem.AttendantCareServices_Item_Approved_TimesPerWeek ?? 0),
                        ApprovedTotalMinutesPerWeek = (int)(formItem.AttendantCareServices_Item_Approved_TotalMinutes ?? 0),
                        ApprovedReason = formItem.AttendantCareServices_Item_Approved_ReasonDescription,
                    };
                    info.ServiceParts.Add(item); 
                }
                // Subtotals are weekly minutes summed over the part's items.
                info.SubtotalProposed = info.ServiceParts.Sum(p=>p.ProposedTotalMinutesPerWeek);
                info.SubtotalApproved = info.ServiceParts.Sum(p => p.ApprovedTotalMinutesPerWeek);
                report.ServicesParts.Add(info);
            }

            var part1 = report.ServicesParts.FirstOrDefault(p => p.PartNumber == 1);
            // Weekly minutes become monthly hours by dividing by 60 and multiplying by 4.3, so 600
            // minutes gives 10 hours and then 43 monthly hours; a part with no items gives 0.
            var monthHours1 = ((part1?.SubtotalProposed ?? 0) / 60.0).RoundTo(5) * 4.3;
            // All three parts are added whether or not they have items, so Parts always holds
            // Part1 to Part3 in order. The proposed benefit uses the unrounded hours times the
            // hourly rate, so 600 minutes at a rate of 20 gives 10 × 4.3 × 20 = 860. Approved
            // figures are copied from the stored form, not computed.
            report.Parts.Add(new PartInfo
            {
                PartName = "Part1",
                ProposedTotalMonthHours = monthHours1.RoundTo(4),
                ProposedHourlyRate = form1.Part1HourlyRate ?? 0,
                ProposedMonthlyCareBenefit = ((part1?.SubtotalProposed ?? 0) / 60.0 * 4.3 * (form1.Part1HourlyRate ?? 0)).RoundTo(2),
                ApprovedTotalMonthHours = form1.Part4_AR_Approved_Part_MonthlyHours1 ?? 0,
                ApprovedHourlyRate = form1.Part4_AR_Approved_Part_HourlyRate1 ?? 0,
                ApprovedMonthlyCareBenefit = form1.Part4_AR_Approved_Part_Benefit1 ?? 0,
                AdjusterReason = GetAdjusterReason(form1.Part4_AR_Approved_Part_ReasonCode1, form1.Part4_AR_Approved_Part_ReasonDescription1, string.Empty)
            });

            // Same calculation for part 2, using its own rate and approved columns.
            var part2 = report.ServicesParts.FirstOrDefault(p => p.PartNumber == 2);
            var monthHours2 = ((part2?.SubtotalProposed ?? 0) / 60.0).RoundTo(5) * 4.3;
            report.Parts.Add(new PartInfo
            {
                PartName = "Part2",
                ProposedTotalMonthHours = monthHours2.RoundTo(4),
                ProposedHourlyRate = form1.Part2HourlyRate ?? 0,
                ProposedMonthlyCareBenefit = ((part2?.SubtotalProposed ?? 0) / 60.0 * 4.3 * (form1.Part2HourlyRate ?? 0)).RoundTo(2),
                ApprovedTotalMonthHours = form1.Part4_AR_Approved_Part_MonthlyHours2 ?? 0,
                ApprovedHourlyRate = form1.Part4_AR_Approved_Part_HourlyRate2 ?? 0,
                ApprovedMonthlyCareBenefit = form1.Part4_AR_Approved_Part_Benefit2 ?? 0,
                AdjusterReason = GetAdjusterReason(form1.Part4_AR_Approved_Part_ReasonCode2, form1.Part4_AR_Approved_Part_ReasonDescription2, string.Empty)
            });

            // Same calculation for part 3, using its own rate and approved columns.
            var part3 = report.ServicesParts.FirstOrDefault(p => p.PartNumber == 3);
            var monthHours3 = ((part3?.SubtotalProposed ?? 0) / 60.0).RoundTo(5) * 4.3;
            report.Parts.Add(new PartInfo
            {
                PartName = "Part3",
                ProposedTotalMonthHours = monthHours3.RoundTo(4),
                ProposedHourlyRate = form1.Part3HourlyRate ?? 0,
                ProposedMonthlyCareBenefit = ((part3?.SubtotalProposed ?? 0) / 60.0 * 4.3 * (form1.Part3HourlyRate ?? 0)).RoundTo(2),
                ApprovedTotalMonthHours = form1.Part4_AR_Approved_Part_MonthlyHours3 ?? 0,
                ApprovedHourlyRate = form1.Part4_AR_Approved_Part_HourlyRate3 ?? 0,
                ApprovedMonthlyCareBenefit = form1.Part4_AR_Approved_Part_Benefit3 ?? 0,
                AdjusterReason = GetAdjusterReason(form1.Part4_AR_Approved_Part_ReasonCode3, form1.Part4_AR_Approved_Part_ReasonDescription3, string.Empty)
            });

            // The approved sum is kept here whatever the status, while TotalApproved below zeroes
            // it outside final assessments.
            report.TotalProposedMonthlyCareBenefit = report.Parts.Sum(p => p.ProposedMonthlyCareBenefit);
            report.TotalApprovedMonthlyCareBenefit = report.Parts.Sum(p => p.ApprovedMonthlyCareBenefit);

            // Approved costs count only for final assessments; the reason code and description are
            // copied whatever the status.
            report.TotalCostsApprovedBenefit = isAssessment ? form1.AR_Costs_Approved_Benefit ?? 0 : 0;
            report.CostsApprovedReasonCode = form1.AR_Costs_Approved_ReasonCode;
            report.CostsApprovedReasonDescription = form1.AR_Costs_Approved_ReasonDescription;

            report.TotalProposed = report.TotalProposedMonthlyCareBenefit;
            report.TotalApproved = isAssessment ? report.TotalApprovedMonthlyCareBenefit : 0;

            // Missing parts get empty lists and zero subtotals, so the report always fills all
            // three service sections.
            report.Part1Services = part1?.ServiceParts ?? new List<ServicePart>();
            report.Subtotal1Proposed = part1?.SubtotalProposed ?? 0;
            report.Subtotal1Approved = part1?.SubtotalApproved ?? 0;

            report.Part2Services = part2?.ServiceParts ?? new List<ServicePart>();
            report.Subtotal2Proposed = part2?.SubtotalProposed ?? 0;
            report.Subtotal2Approved = part2?.SubtotalApproved ?? 0;

            report.Part3Services = part3?.ServiceParts ?? new List<ServicePart>();
            report.Subtotal3Proposed = part3?.SubtotalProposed ?? 0;
            report.Subtotal3Approved = part3?.SubtotalApproved ?? 0;

            return report;
        }
    }
}
