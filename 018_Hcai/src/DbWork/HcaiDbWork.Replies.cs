/*
 * Records insurer replies against stored claim documents and works out the dates tied to them.
 * Four public entry points take a table line item, uppercase its document type and pass it to a
 * per-type handler. Any exception is logged and the caller gets false; FORM1 and AACN share one
 * handler. The Form1 approval handler reads the form and its paperwork row, stamps the reply data,
 * derives approved hours and amounts from the part rows, saves, and then runs a raw SQL update on
 * those rows. Due dates come from GetOcfDueDate, which moves late-afternoon replies to the next
 * day and adds a per-type count of working days through AddWorkDays.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net.Sockets;
using System.Resources;
using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models;
using Pelterel.HcaiPms.Client.Models.AR;
using Hcai.Models;
using Hcai.Resources;
using Hcai.Utils;
using Veldenia.Models;
using Client.Base.Models;
using Hcai.Report.Model.Common;

namespace Hcai.DbWork
{
    public partial class HcaiDbWork : IDisposable
    {
        /// <summary>
        /// Marks a Form1 as approved in full and returns false, changing nothing, when either the
        /// FORM1 row or the PaperWorks row for docId is missing.
        /// </summary>
        private bool SetForm1Approved(long docId, string hcaiNumber, DateTime adjReplyDate)
        {
            var ocf = DbContext.FORM1.FirstOrDefault(d => d.ReportID == docId);
            var report = DbContext.PaperWorks.FirstOrDefault(d => d.ReportID == docId);

            if (ocf == null || report == null)
            {
                return false;
            }

            report.ReplyDate = adjReplyDate.Date;
            report.ReportStatus = (short)HcaiStatus.Reply;
            report.RepliedAs = "Approved";
            report.HCAIDocumentNumber = hcaiNumber;

            // A due date is set only for paperwork that has no sent date yet. In that case the
            // reply date also becomes the sent date, and any existing due date and sent date are
            // left as they are.
            if (report.SentDate == null)
            {
                // The "hh:mm:ss tt" layout matters because GetOcfDueDate reads the hour, the
                // minutes and the AM/PM marker at fixed positions in this string.
                string adjReplyTime = adjReplyDate.ToString("hh:mm:ss tt");
                var ocfDue = GetOcfDueDate(DocumentType.Form1, adjReplyDate, adjReplyTime);

                report.DueDate = ocfDue.Date;
                // DateTime.Parse on a time-only string gives today's date with that time of day,
                // so only the time part of DueTime carries the reply time.
                report.DueTime = DateTime.Parse(adjReplyTime);

                report.SentDate = adjReplyDate.Date;
            }

            // The adjuster response fields are filled from the form's own adjuster and claimant
            // fields, and the top-level approved costs are zeroed. Approval therefore echoes the
            // submitted data back rather than reading a response body.
            ocf.AR_SubmissionTime = DateTime.Now;
            ocf.AR_InDispute = String.Empty;
            ocf.AR_AttachmentsReceivedDate = null;
            ocf.AR_SigningAdjusterName_FirstName = ocf.MVAAFirstName;
            ocf.AR_SigningAdjusterName_LastName = ocf.MVAALastName;
            ocf.AR_AdjusterResponseTime = DateTime.Now;
            ocf.AR_ArchivalStatus = String.Empty;
            ocf.AR_Claimant_Name_FirstName = ocf.CIFirstName;
            ocf.AR_Claimant_Name_MiddleName = ocf.CIMiddleName;
            ocf.AR_Claimant_Name_LastName = ocf.CILastName;
            ocf.AR_Claimant_DateOfBirth = ocf.CIDOB;
            ocf.AR_Claimant_Gender = ocf.CIGender;
            ocf.AR_Claimant_Extension = String.Empty;
            ocf.AR_Claimant_Address_StreetAddress1 = ocf.CIAddress;
            ocf.AR_Claimant_Address_StreetAddress2 = String.Empty;
            ocf.AR_Claimant_Address_City = ocf.CICity;
            ocf.AR_Claimant_Address_Province = ocf.CIProvince;
            ocf.AR_Claimant_Address_PostalCode = ocf.CIPostalCode;
            ocf.AR_EOB_EOBAdditionalComments = String.Empty;
            ocf.AR_Costs_Approved_CalculatedBenefit = 0;
            ocf.AR_Costs_Approved_Benefit = 0;
            ocf.AR_Costs_Approved_ReasonCode = string.Empty;
            ocf.AR_Costs_Approved_ReasonDescription = String.Empty;
            ocf.AR_Costs_Approved_AdjusterResponseExplanation = String.Empty;
            ocf.NameOfAdjusterOnPDF = ocf.MVAAFirstName + " " + ocf.MVAALastName;

            // Each part's weekly hours is the sum of minutes times weekly count over its rows,
            // divided by 60. For example, one row with 30 minutes and 7 times gives 210 / 60 =
            // 3.5. Monthly hours is 3.5 * 4.3 = 15.05, and at an hourly rate of 20 the benefit is
            // 301.00. A null rate gives a benefit of 0.
            var part1 = DbContext.FORM1_Parts123.Where(p => p.ReportID == ocf.ReportID && p.gPartNo == 1).ToArray();
            var part1Minutes = part1.Any() ? part1.Sum(p => p.NumberOfMin * p.TxWeeks) : 0;
            ocf.Part4_AR_Approved_Part_WeeklyHours1 = (part1Minutes / 60d).RoundTo(5, MidpointRounding.ToEven);
            ocf.Part4_AR_Approved_Part_MonthlyHours1 = (ocf.Part4_AR_Approved_Part_WeeklyHours1.Value * 4.3).RoundTo(4, MidpointRounding.ToEven);
            ocf.Part4_AR_Approved_Part_HourlyRate1 = ocf.Part1HourlyRate;
            ocf.Part4_AR_Approved_Part_Benefit1 = (ocf.Part4_AR_Approved_Part_MonthlyHours1.Value * (ocf.Part1HourlyRate ?? 0)).RoundTo(2, MidpointRounding.ToEven);
            ocf.Part4_AR_Approved_Part_ReasonCode1 = null;
            ocf.Part4_AR_Approved_Part_ReasonDescription1 = null;

            // Part 2 uses the same arithmetic as part 1, over the rows with gPartNo 2 and with
            // Part2HourlyRate.
            var part2 = DbContext.FORM1_Parts123.Where(p => p.ReportID == ocf.ReportID && p.gPartNo == 2).ToArray();
            var part2Minutes = part2.Any() ? part2.Sum(p => p.NumberOfMin * p.TxWeeks) : 0;
            ocf.Part4_AR_Approved_Part_WeeklyHours2 = (part2Minutes / 60d).RoundTo(5, MidpointRounding.ToEven);
            ocf.Part4_AR_Approved_Part_MonthlyHours2 = (ocf.Part4_AR_Approved_Part_WeeklyHours2.Value * 4.3).RoundTo(4, MidpointRounding.ToEven);
            ocf.Part4_AR_Approved_Part_HourlyRate2 = ocf.Part2HourlyRate;
            ocf.Part4_AR_Approved_Part_Benefit2 = (ocf.Part4_AR_Approved_Part_MonthlyHours2.Value * (ocf.Part2HourlyRate ?? 0)).RoundTo(2, MidpointRounding.ToEven);
            ocf.Part4_AR_Approved_Part_ReasonCode2 = null;
            ocf.Part4_AR_Approved_Part_ReasonDescription2 = null;

            // Part 3 uses the same arithmetic again, over the rows with gPartNo 3 and with
            // Part3HourlyRate.
            var part3 = DbContext.FORM1_Parts123.Where(p => p.ReportID == ocf.ReportID && p.gPartNo == 3).ToArray();
            var part3Minutes = part3.Any() ? part3.Sum(p => p.NumberOfMin * p.TxWeeks) : 0;
            ocf.Part4_AR_Approved_Part_WeeklyHours3 = (part3Minutes / 60d).RoundTo(5, MidpointRounding.ToEven);
            ocf.Part4_AR_Approved_Part_MonthlyHours3 = (ocf.Part4_AR_Approved_Part_WeeklyHours3.Value * 4.3).RoundTo(4, MidpointRounding.ToEven);
            ocf.Part4_AR_Approved_Part_HourlyRate3 = ocf.Part3HourlyRate;
            ocf.Part4_AR_Approved_Part_Benefit3 = (ocf.Part4_AR_Approved_Part_MonthlyHours3.Value * (ocf.Part3HourlyRate ?? 0)).RoundTo(2, MidpointRounding.ToEven);
            ocf.Part4_AR_Approved_Part_ReasonCode3 = null;
            ocf.Part4_AR_Approved_Part_ReasonDescription3 = null;

            // The entity edits are saved before the raw update runs. The Parts123 entities loaded
            // above keep their values from before that update in memory.
            DbContext.SaveChanges();

            // Every item of the report is approved as requested: approved minutes and times copy
            // the requested ones, the total is their product, reason fields are cleared and the
            // declined flag is set to 0. The report id is appended after "ReportID = ".
            const string updQuery = @"UPDATE FORM1_Parts123 SET  AttendantCareServices_Item_Approved_Minutes = [NumberOfMin],   AttendantCareServices_Item_Approved_TimesPerWeek = [TxWeeks],   AttendantCareServices_Item_Approved_TotalMinutes = [NumberOfMin] * [TxWeeks],   AttendantCareServices_Item_Approved_ReasonCode = null,   AttendantCareServices_Item_Approved_ReasonDescription = null,   AttendantCareServices_Item_Approved_IsItemDeclined = 0 where ReportID = ";

            ExecNoDataQuery(updQuery + docId);

            return true;
        }

        static bool IsNumeric(string n)
        {
            if (string.IsNullOrEmpty(n))
            {
                return false;
            }

            try
            {
                Convert.ToDouble(n.Replace("$", "").Replace(" ", ""));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Any non-empty value that does not start with "m" or "M" maps to "F", so "x" gives "F".
        /// Null or empty gives "".
        /// </summary>
        public static string Gender(string m)
        {
            if (string.IsNullOrEmpty(m))
            {
                return "";
            }

            if (!m.StartsWith("m") && !m.StartsWith("M"))
            {
                return "F";
            }

            return "M";
        }

        /// <summary>
        /// Returns 0 for null, empty or unparsable input. Like IsNumeric, it ignores "$" and
        /// spaces.
        /// </summary>
        private static double ConvertStrToDouble(string tStr)
        {
            if (!IsNumeric(tStr))
            {
                return 0;
            }

            try
            {
                return Convert.ToDouble(tStr.Replace("$", "").Replace(" ", ""));
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Every value other than Male, including any unset value, maps to "Female".
        /// </summary>
        private static string ConvertHcaiGenderToDbFormat(GenderEnum g)
        {
            if (g != GenderEnum.Male)
            {
                return "Female";
            }

            return "Male";
        }

        /// <summary>
        /// Only the first character is checked, so "yes", "Y" and "1" give 1, and so does "10".
        /// "no", "0" and empty give 0.
        /// </summary>
        private static int ConvertFlagToInt(string m)
        {
            if (string.IsNullOrEmpty(m))
            {
                return 0;
            }

            if (!m.StartsWith("y") && !m.StartsWith("Y") && !m.StartsWith("1"))
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Passing IsNumeric does not ensure integer parsing. For example, "12.5" passes the check,
        /// but Convert.ToInt32 throws on it and the catch returns 0.
        /// </summary>
        private static int ConvertStrToInt(string tStr)
        {
            if (!IsNumeric(tStr))
            {
                return 0;
            }

            try
            {
                return Convert.ToInt32(tStr.Replace("$", string.Empty).Replace(" ", string.Empty));
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// OCF23 and OCF22 logs are matched on InvoiceID and all other types on ReportID. The row
        /// with the highest StatusOrder wins, and null is returned when there are no rows.
        /// </summary>
        private HCAIStatusLog LastHcaiStatus(long ocfId, DocumentType ocfType)
        {
            HCAIStatusLog log;
            if ((ocfType == DocumentType.OCF23) || (ocfType == DocumentType.OCF22))
            {
                log = DbContext.HCAIStatusLogs
                                   .Where(sl => sl.InvoiceID == ocfId)
                                   .OrderByDescending(sl => sl.StatusOrder).FirstOrDefault();

            }
            else
            {
                log = DbContext.HCAIStatusLogs
                                   .Where(sl => sl.ReportID == ocfId)
                                   .OrderByDescending(sl => sl.StatusOrder).FirstOrDefault();
            }

            return log;
        }

        /// <summary>
        /// rTime is expected in "hh:mm:ss tt" form. A PM hour of 5 to 11, or 4 with minutes over
        /// 45, moves the start date forward one day. For example, "04:46:00 PM" and "05:10:00 PM"
        /// both start the next day, while "04:45:00 PM" and "12:30:00 PM" do not.
        /// </summary>
        public DateTime GetOcfDueDate(DocumentType ocfType, DateTime fromDate, string rTime)
        {
            DateTime toDate = fromDate;
            if (rTime.Substring(9, 2) == "PM")
            {
                if (ConvertStrToInt(rTime.Substring(0, 2)) > 4 && ConvertStrToInt(rTime.Substring(0, 2)) != 12)
                {
                    toDate = toDate.AddDays(1);
                }
                else if (ConvertStrToInt(rTime.Substring(0, 2)) == 4)
                {
                    if (ConvertStrToInt(rTime.Substring(3, 2)) > 45)
                    {
                        toDate = toDate.AddDays(1);
                    }
                }
            }

            // The working-day count comes from the first Preferences row, in the column chosen by
            // document type. Types without a case, and a missing Preferences row, return
            // DateTime.Now instead of a computed date.
            var pref = DbContext.Preferences.FirstOrDefault();
            if (pref != null)
            {
                int workDays = 0;
                switch (ocfType)
                {
                    case DocumentType.OCF18:
                        workDays = pref.NROCF18;
                        break;
                    case DocumentType.OCF21B:
                        workDays = pref.NROCF22;
                        break;
                    case DocumentType.OCF21C:
                        workDays = pref.NROCF23;
                        break;
                    case DocumentType.Form1:
                        workDays = pref.NRForm1;
                        break;
                    default:
                        return DateTime.Now;
                }

                return AddWorkDays(toDate, workDays, true);
            }

            return DateTime.Now;
        }

        /// <summary>
        /// Returns true when the invoice or its paperwork row cannot be found. Returns false when
        /// the plan is not VALID and the last status is neither Sent nor AdjSent; a report with no
        /// status log counts as Ready.
        /// </summary>
        public bool IsValidateSabsHcaiSubmissionGood(long ocfId)
        {
            var invoice = DbContext.MVAInvoices.FirstOrDefault(v => v.InvoiceID == ocfId);
            if (invoice == null)
            {
                return true;
            }
            var invoiceId = invoice.InvoiceID;
            double reportId = invoice.ReportID.GetValueOrDefault();

            var rep = invoice.ReportID.HasValue ? DbContext.PaperWorks.FirstOrDefault(p => p.ReportID == reportId) : null;
            if (rep == null)
            {
                return true;
            }

            // reportId is held as a double from the nullable ReportID and cast back to long for
            // the log lookup. The document type is parsed from the paperwork's ReportType text.
            HCAIStatusLog lastStatus = LastHcaiStatus((long)reportId, DocumentTypeHelper.FromString(rep.ReportType));
            HcaiStatus lastOcfS = lastStatus == null ? HcaiStatus.Ready : (HcaiStatus)lastStatus.OCFStatus;
            if ((rep.PlanStatus != (int)OCFResponseStatus.VALID) && (lastOcfS != HcaiStatus.Sent) && (lastOcfS != HcaiStatus.AdjSent))
            {
                return false;
            }

            // Collects the sent dates of the report's other invoices, leaving out this one and any
            // that have not been sent. If any of them falls in the current calendar month and
            // year, the method returns false. For example, another invoice sent earlier this month
            // blocks the submission.
            var list = (from M in DbContext.MVAInvoices
                        join I in DbContext.InvoceGeneralInfoes on M.InvoiceID equals I.InvoiceID
                        where M.ReportID == reportId && I.InvoiceSentDate != null && I.InvoiceID != invoiceId
                        select I.InvoiceSentDate).ToList().Select(d => d.Value).ToList();

            var now = DateTime.Now;

            var veryfy = list.Any(d => d.Year == now.Year && d.Month == now.Month);
            return !veryfy;
        }

        /// <summary>
        /// The status is set on doc before dispatch, so it changes even when the type is unknown
        /// and false is returned. The "as" casts pass null to the handler when doc is not the
        /// matching Ar type. A null OCFType throws inside the try, is logged, and gives false.
        /// </summary>
        public bool UpdateDocumentInDb(HcaiTableLineItem item, ArBase doc)
        {
            doc.Document_Status = "Partially Approved";
            try
            {
                switch (item.OCFType.ToUpper())
                {
                    case "OCF18":
                        return UpdateOcf18Reply(item, doc as ArOCF18);
                    case "OCF21B":
                        return UpdateOcf21BReply(item, doc as ArOCF21b);
                    case "OCF21C":
                        return UpdateOcf21CReply(item, doc as ArOCF21c);
                    case "OCF23":
                        return UpdateOcf23Reply(item, doc as ArOCF23);
                    case "FORM1":
                    case "AACN":
                        return UpdateForm1Reply(item, doc as ArForm1);
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                CommonData.ErrorMessage(ex, "Error on 'Partially Approved' data saving");
                return false;
            }
        }

        /// <summary>
        /// rs stays false when a handler throws, because the assignment never completes. The
        /// exception is logged under the method name and false is returned.
        /// </summary>
        public bool ResetAdjDocumentInDb(HcaiTableLineItem item, string hcaiNumber)
        {
            var rs = false;
            try
            {
                switch (item.OCFType.ToUpper())
                {
                    case "OCF18":
                        rs = ResetOcf18Adj(item.OCFID, hcaiNumber);
                        break;
                    case "OCF21B":
                        rs = ResetOcf21BAdj(item.OCFID, hcaiNumber);
                        break;
                    case "OCF21C":
                        rs = ResetOcf21CAdj(item.OCFID, hcaiNumber);
                        break;
                    case "OCF23":
                        rs = ResetOcf23Adj(item.OCFID, hcaiNumber);
                        break;
                    case "FORM1":
                    case "AACN":
                        rs = ResetForm1Adj(item.OCFID, hcaiNumber);
                        break;
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                CommonData.ErrorMessage(ex, "ResetAdjDocumentInDb");
            }

            return rs;
        }

        /// <summary>
        /// Uses the same dispatch and error handling as ResetAdjDocumentInDb, and also passes the
        /// adjuster reply date through to the per-type handler.
        /// </summary>
        public bool SetNotApprovedDocumentInDb(HcaiTableLineItem item, string hcaiNumber, DateTime adjReplyDate)
        {
            var rs = false;
            try
            {
                switch (item.OCFType.ToUpper())
                {
                    case "OCF18":
                        rs = SetOcf18NotApproved(item.OCFID, hcaiNumber, adjReplyDate);
                        break;
                    case "OCF21B":
                        rs = SetOcf21BNotApproved(item.OCFID, hcaiNumber, adjReplyDate);
                        break;
                    case "OCF21C":
                        rs = SetOcf21CNotApproved(item.OCFID, hcaiNumber, adjReplyDate);
                        break;
                    case "OCF23":
                        rs = SetOcf23NotApproved(item.OCFID, hcaiNumber, adjReplyDate);
                        break;
                    case "FORM1":
                    case "AACN":
                        rs = SetForm1NotApproved(item.OCFID, hcaiNumber, adjReplyDate);
                        break;
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                CommonData.ErrorMessage(ex, "SetNotApprovedDocumentInDb");
            }

            return rs;
        }

        /// <summary>
        /// The FORM1 and AACN types both go to SetForm1Approved. Any handler's false result, such
        /// as a missing form row, is returned unchanged.
        /// </summary>
        public bool SetApprovedDocumentInDb(HcaiTableLineItem item, string hcaiNumber, DateTime adjReplyDate)
        {
            var rs = false;
            try
            {
                switch (item.OCFType.ToUpper())
                {
                    case "OCF18":
                        rs = SetOcf18Approved(item.OCFID, hcaiNumber, adjReplyDate);
                        break;
                    case "OCF21B":
                        rs = SetOcf21BApproved(item.OCFID, hcaiNumber, adjReplyDate);
                        break;
                    case "OCF21C":
                        rs = SetOcf21CApproved(item.OCFID, hcaiNumber, adjReplyDate);
                        break;
                    case "OCF23":
                        rs = SetOcf23Approved(item.OCFID, hcaiNumber, adjReplyDate);
                        break;
                    case "FORM1":
                    case "AACN":
                        rs = SetForm1Approved(item.OCFID, hcaiNumber, adjReplyDate);
                        break;
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                CommonData.ErrorMessage(ex, "SetApprovedDocumentInDb");
            }

            return rs;
        }

        private DateTime AddWorkDays(DateTime startDate, int workDays, bool includeHolidays)
        {
            try
            {
                if (includeHolidays)
                {
                    // This finds the calendar row whose WDay is workDays more than the WDay of the start
                    // date, skipping rows marked 's' and holidays. MAX covers a date that has
                    // several rows. If no row matches, or the query throws, the plain weekday
                    // count below is used instead.
                    var row = ExecDataQuery("SELECT *" +
                                            " FROM CalendarTable CT" +
                                            " WHERE CT.WeekDay <> 's' AND CT.IsHoliday = 0" +
                                            "   AND CT.WDay = ((SELECT MAX(CT2.WDay) FROM CalendarTable CT2 WHERE CT2.Date = '" + startDate.ToString("yyyy/MM/dd") + "') + " + workDays.ToString() + ")")
                                    .FirstOrDefault();
                    // A matching row with a null Date gives DateTime.Now rather than a computed
                    // date.
                    return row != null ? 
                        (Hcai.Utils.ServiceConvert.FixDbNull(row["Date"]) != null ? Hcai.Utils.ServiceConvert.GetDateTime(row["Date"]) : DateTime.Now) : 
                        AddWorkDays(startDate, workDays, false);

                }

                var day = startDate;

                // Only Saturdays and Sundays are skipped here. For example, Friday plus 2 gives
                // Tuesday. The loop checks i != workDays, so a negative workDays never ends, and a workDays of 0
                // returns startDate unchanged.
                for (int i = 0; i != workDays;)
                {
                    // The day is advanced before it is tested, so the start date itself never
                    // counts as a working day.
                    day = day.AddDays(1);
                    if (day.DayOfWeek != DayOfWeek.Sunday && day.DayOfWeek != DayOfWeek.Saturday)
                    {
                        i++;
                    }
                }
                return day;
            }
            catch
            {
                return AddWorkDays(startDate, workDays, false);
            }
        }

        /// <summary>
        /// Lowercases the input and maps "declined" to "Not Approved" and "responded" to
        /// "Approved". Any other value comes back lowercased, so "Pending" gives "pending". A null
        /// input throws on ToLower.
        /// </summary>
        public static string ConvertRepliedAs(string documentStatus)
        {
            documentStatus = documentStatus.ToLower();

            if (documentStatus == "declined")
            {
                return "Not Approved";
            }

            if (documentStatus == "responded")
            {
                return "Approved";
            }

            return documentStatus;
        }
        #region GetProviderByLetter

        /// <summary>
        /// Picks the name, type and number columns for provider letters "A" to "F", matched
        /// case-sensitively. Any other letter leaves them empty, and the result then carries only
        /// the Letter.
        /// </summary>
        private RefProvider GetProviderByLetterOcf18(OCF18 ocf,string letter)
        {
            var name = string.Empty;
            var type = string.Empty;
            var number = string.Empty;

            switch (letter)
            {
                case "A":
                    name = ocf.AProviderName;
                    type = ocf.AType??string.Empty;
                    number = ocf.ANumber;
                    break;
                case "B":
                    name = ocf.BProviderName;
                    type = ocf.BType ?? string.Empty;
                    number = ocf.BNumber;
                    break;
                case "C":
                    name = ocf.CProviderName;
                    type = ocf.CType ?? string.Empty;
                    number = ocf.CNumber;
                    break;
                case "D":
                    name = ocf.DProviderName;
                    type = ocf.DType ?? string.Empty;
                    number = ocf.DNumber;
                    break;
                case "E":
                    name = ocf.EProviderName;
                    type = ocf.EType ?? string.Empty;
                    number = ocf.ENumber;
                    break;
                case "F":
                    name = ocf.FProviderName;
                    type = ocf.Ftype ?? string.Empty;
                    number = ocf.FNumber;
                    break;
            }


            // FullName is built only when a name exists. Commas are removed and the type goes in
            // brackets, so a name "X, Y" with type "T" gives "X Y (T)" followed by whatever
            // ProviderCollageRegSuffix returns. A null type gives "()".
            var result = new RefProvider() {Letter = letter};
            if (!string.IsNullOrEmpty(name))
            {
                var tail = ProviderCollageRegSuffix(name, type, number);
                result.FullName = name.Replace(",", "") + " (" + type + ")" + tail;
            }
            return result;
        }

        #endregion
    }
}
