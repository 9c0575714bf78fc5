/*
 * Writes an adjuster's reply to a Form 1 document into the local database, or takes one back out.
 * Each of the three methods looks up the FORM1 row and the PaperWorks row that share one report
 * ID. If either row is missing it returns false and changes nothing; otherwise it edits both
 * through DbContext, saves them, and then runs raw SQL on the FORM1_Parts123 attendant care rows
 * for that report. UpdateForm1Reply copies a received ArForm1 reply, ResetForm1Adj clears the
 * reply fields, and SetForm1NotApproved builds a denial from the form's own claimant and adjuster
 * data.
 */
using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.AR;
using Client.Base.Models;
using Hcai.Models;
using System;
using System.Linq;

namespace Hcai.DbWork
{
    public partial class HcaiDbWork : IDisposable
    {
        #region Internal Use

        /// <summary>
        /// Maps a received reply onto the stored document matched by the line item's OCFID. It
        /// returns false when either stored row is missing and true once all three write steps have
        /// run.
        /// </summary>
        private bool UpdateForm1Reply(HcaiTableLineItem ocfItem, ArForm1 reply)
        {
            var docId = ocfItem.OCFID;
            // A reply without an adjuster response date is recorded as replied today.
            var replyDate = reply.Adjuster_Response_Date ?? DateTime.Today;

            // Status mapping is case-insensitive. For example "Responded" lowers to "responded"
            // and becomes "Approved", "PARTIALLY APPROVED" becomes "Partially Approved", and any
            // other status becomes "Not Approved".
            string actualResponse;
            if (reply.Document_Status.ToLower() == "approved" || reply.Document_Status.ToLower() == "responded")
                actualResponse = "Approved";
            else
                actualResponse = reply.Document_Status.ToLower() == "partially approved" ? "Partially Approved" : "Not Approved";

            var dbForm1 = DbContext.FORM1.FirstOrDefault(d => d.ReportID == docId);
            var dbOcf = DbContext.PaperWorks.FirstOrDefault(d => d.ReportID == docId);
            // Both rows are required, so a document with only one of them is skipped before
            // anything is modified.
            if (dbForm1 == null || dbOcf == null) return false;

            // Only the date part is kept, so a reply at 3:40 PM is stored as midnight of that day.
            dbOcf.ReplyDate = replyDate.Date;
            // Status 2 marks the document as replied; ResetForm1Adj sets 0 or 1 when it takes a
            // reply back.
            dbOcf.ReportStatus = 2;
            dbOcf.RepliedAs = ConvertRepliedAs(actualResponse);
            dbOcf.HCAIDocumentNumber = reply.HCAI_Document_Number;
            // A document with no sent date gets its sent date, due date and due time from the
            // reply's submission date.
            if (dbOcf.SentDate == null)
            {
                // For historical replies
                var timeToAdd = reply.Submission_Date.ToString("hh:mm:ss tt");
                var dueDateTime = GetOcfDueDate(DocumentType.AccidentBenefitsApplicationForm1, reply.Submission_Date, timeToAdd);
                dbOcf.DueDate = dueDateTime.Date;
                // DateTime.Parse on a time-only string returns the current date with that time, so
                // only the time of day in DueTime carries the submission time.
                dbOcf.DueTime = DateTime.Parse(timeToAdd);
                dbOcf.SentDate = reply.Submission_Date.Date;
            }
            // The PaperWorks changes are saved here, before any FORM1 field is touched, so they
            // are stored even if a later step throws.
            DbContext.SaveChanges();

            dbForm1.AR_SubmissionTime = reply.Submission_Date;
            // The dispute flag is stored as its ToString text rather than as a boolean column.
            dbForm1.AR_InDispute = reply.In_Dispute.ToString();
            dbForm1.AR_AttachmentsReceivedDate = reply.Form1_AttachmentsReceivedDate;
            dbForm1.AR_SigningAdjusterName_FirstName = reply.SigningAdjuster_FirstName;
            dbForm1.AR_SigningAdjusterName_LastName = reply.SigningAdjuster_LastName;
            // The adjuster response time is cleared, not copied from the reply; the reply's date
            // only reaches PaperWorks.ReplyDate.
            dbForm1.AR_AdjusterResponseTime = null;
            dbForm1.AR_ArchivalStatus = reply.Form1_ArchivalStatus;
            dbForm1.AR_Claimant_Name_FirstName = reply.Claimant.First_Name;
            dbForm1.AR_Claimant_Name_MiddleName = reply.Claimant.Middle_Name;
            dbForm1.AR_Claimant_Name_LastName = reply.Claimant.Last_Name;
            dbForm1.AR_Claimant_DateOfBirth = reply.Claimant.Date_Of_Birth;
            dbForm1.AR_Claimant_Gender = ConvertHcaiGenderToDbFormat(reply.Claimant.Gender);
            // An extension of zero or below is stored as an empty string, so 0 gives "" and 123
            // gives "123".
            dbForm1.AR_Claimant_Extension = reply.Claimant.Extension <= 0 ? "" : reply.Claimant.Extension.ToString();
            dbForm1.AR_Claimant_Address_StreetAddress1 = reply.Claimant.Address1;
            dbForm1.AR_Claimant_Address_StreetAddress2 = reply.Claimant.Address2;
            dbForm1.AR_Claimant_Address_City = reply.Claimant.City;
            dbForm1.AR_Claimant_Address_Province = reply.Claimant.Province;
            dbForm1.AR_Claimant_Address_PostalCode = reply.Claimant.Postal_Code;
            dbForm1.AR_EOB_EOBAdditionalComments = reply.Form1_EOB_EOBAdditionalComments;
            // The cost amounts are cast to double? to fit the FORM1 columns, so a null amount
            // stays null.
            dbForm1.AR_Costs_Approved_CalculatedBenefit = (double?)reply.Form1_Costs_Approved_CalculatedBenefit;
            dbForm1.AR_Costs_Approved_Benefit = (double?)reply.Form1_Costs_Approved_Benefit;
            dbForm1.AR_Costs_Approved_ReasonCode = reply.Form1_Costs_Approved_ReasonCode;
            dbForm1.AR_Costs_Approved_ReasonDescription = reply.Form1_Costs_Approved_ReasonDescription;
            dbForm1.AR_Costs_Approved_AdjusterResponseExplanation = reply.Form1_Costs_Approved_AdjusterResponseExplanation;
            dbForm1.NameOfAdjusterOnPDF = reply.NameOfAdjusterOnPDF;

            // The three numbered Part4 column sets take the first three approved cost items in
            // list order. Items beyond the third are ignored, and with fewer than three items the
            // unused slots keep whatever they held before.
            for (var x = 0; x < reply.Form1ApprovedCostLineItem.Count; x++)
            {
                var costItem = reply.Form1ApprovedCostLineItem[x];
                switch (x)
                {
                    case 0:
                        dbForm1.Part4_AR_Approved_Part_WeeklyHours1 = (double)costItem.Costs_Approved_Part_WeeklyHours;
                        dbForm1.Part4_AR_Approved_Part_MonthlyHours1 = (double)costItem.Costs_Approved_Part_MonthlyHours;
                        dbForm1.Part4_AR_Approved_Part_HourlyRate1 = (double)costItem.Costs_Approved_Part_HourlyRate;
                        dbForm1.Part4_AR_Approved_Part_Benefit1 = (double)costItem.Costs_Approved_Part_Benefit;
                        dbForm1.Part4_AR_Approved_Part_ReasonCode1 = costItem.Costs_Approved_Part_ReasonCode;
                        dbForm1.Part4_AR_Approved_Part_ReasonDescription1 = costItem.Costs_Approved_Part_ReasonDescription;
                        break;
                    case 1:
                        dbForm1.Part4_AR_Approved_Part_WeeklyHours2 = (double)costItem.Costs_Approved_Part_WeeklyHours;
                        dbForm1.Part4_AR_Approved_Part_MonthlyHours2 = (double)costItem.Costs_Approved_Part_MonthlyHours;
                        dbForm1.Part4_AR_Approved_Part_HourlyRate2 = (double)costItem.Costs_Approved_Part_HourlyRate;
                        dbForm1.Part4_AR_Approved_Part_Benefit2 = (double)costItem.Costs_Approved_Part_Benefit;
                        dbForm1.Part4_AR_Approved_Part_ReasonCode2 = costItem.Costs_Approved_Part_ReasonCode;
                        dbForm1.Part4_AR_Approved_Part_ReasonDescription2 = costItem.Costs_Approved_Part_ReasonDescription;
                        break;
                    case 2:
                        dbForm1.Part4_AR_Approved_Part_WeeklyHours3 = (double)costItem.Costs_Approved_Part_WeeklyHours;
                        dbForm1.Part4_AR_Approved_Part_MonthlyHours3 = (double)costItem.Costs_Approved_Part_MonthlyHours;
                        dbForm1.Part4_AR_Approved_Part_HourlyRate3 = (double)costItem.Costs_Approved_Part_HourlyRate;
                        dbForm1.Part4_AR_Approved_Part_Benefit3 = (double)costItem.Costs_Approved_Part_Benefit;
                        dbForm1.Part4_AR_Approved_Part_ReasonCode3 = costItem.Costs_Approved_Part_ReasonCode;
                        dbForm1.Part4_AR_Approved_Part_ReasonDescription3 = costItem.Costs_Approved_Part_ReasonDescription;
                        break;
                }
            }
            // This second save stores the FORM1 field changes before the attendant care SQL runs.
            DbContext.SaveChanges();
            // Builds one UPDATE per attendant care item and joins them with newlines, so they all
            // run in a single call.
            var qry = string.Empty;
            foreach (var acsItem in reply.Form1AcsLineItem)
            {
                // Single quotes in each value are doubled so that the value stays inside its SQL
                // string literal. Each statement is matched on both the report ID and the item's
                // ACSItemID, so an item whose ID has no stored row updates nothing.
                qry += $"UPDATE FORM1_Parts123 " +
                    $"SET AttendantCareServices_Item_Approved_Minutes = '{acsItem.AttendantCareServices_Item_Approved_Minutes?.ToString().Replace("'", "''")}', " +
                    $"AttendantCareServices_Item_Approved_TimesPerWeek = '{acsItem.AttendantCareServices_Item_Approved_TimesPerWeek?.ToString().Replace("'", "''")}', " +
                    $"AttendantCareServices_Item_Approved_TotalMinutes = '{acsItem.AttendantCareServices_Item_Approved_TotalMinutes?.ToString().Replace("'", "''")}', " +
                    $"AttendantCareServices_Item_Approved_ReasonCode = '{acsItem.AttendantCareServices_Item_Approved_ReasonCode.Replace("'", "''")}', " +
                    $"AttendantCareServices_Item_Approved_ReasonDescription = '{acsItem.AttendantCareServices_Item_Approved_ReasonDescription.Replace("'", "''")}', " +
                    $"AttendantCareServices_Item_Approved_IsItemDeclined = '{ConvertFlagToInt(acsItem.AttendantCareServices_Item_Approved_IsItemDeclined)}' " +
                    $"where ReportID = {docId} AND ACSItemID = '{acsItem.AttendantCareServices_Item_ACSItemID?.ToString().Replace("'", "''")}' " +
                    Environment.NewLine;
            }

            // A reply with no attendant care items leaves qry empty, and no SQL call is made.
            if (!string.IsNullOrEmpty(qry))
                ExecNoDataQuery(qry, 30);
            return true;
        }

        /// <summary>
        /// Takes back a stored reply by clearing every reply field that UpdateForm1Reply writes, on
        /// both rows and on all attendant care rows of the report. It returns false without changes
        /// when either row is missing.
        /// </summary>
        private bool ResetForm1Adj(long docId, string hcaiNumber)
        {
            var form1 = DbContext.FORM1.FirstOrDefault(d => d.ReportID == docId);
            var pw = DbContext.PaperWorks.FirstOrDefault(d => d.ReportID == docId);
            if (form1 == null || pw == null) return false;
            pw.ReplyDate = null;
            // Status becomes 0 when no HCAI number is given and 1 when one is, with the number
            // stored either way.
            pw.ReportStatus = (short)(string.IsNullOrEmpty(hcaiNumber) ? 0 : 1);
            pw.RepliedAs = null;
            pw.HCAIDocumentNumber = hcaiNumber;
            if (string.IsNullOrEmpty(hcaiNumber)) // Since the value is coming from the web, we should reset the due and sent dates as well.
            {
                pw.DueDate = null;
                pw.DueTime = null;
                pw.SentDate = null;
            }

            // These FORM1 assignments mirror UpdateForm1Reply field for field but set null, so a
            // reply-field column added there also needs a null here.
            form1.AR_SubmissionTime = null;
            form1.AR_InDispute = null;
            form1.AR_AttachmentsReceivedDate = null;
            form1.AR_SigningAdjusterName_FirstName = null;
            form1.AR_SigningAdjusterName_LastName = null;
            form1.AR_AdjusterResponseTime = null;
            form1.AR_ArchivalStatus = null;
            form1.AR_Claimant_Name_FirstName = null;
            form1.AR_Claimant_Name_MiddleName = null;
            form1.AR_Claimant_Name_LastName = null;
            form1.AR_Claimant_DateOfBirth = null;
            form1.AR_Claimant_Gender = null;
            form1.AR_Claimant_Extension = null;
            form1.AR_Claimant_Address_StreetAddress1 = null;
            form1.AR_Claimant_Address_StreetAddress2 = null;
            form1.AR_Claimant_Address_City = null;
            form1.AR_Claimant_Address_Province = null;
            form1.AR_Claimant_Address_PostalCode = null;
            form1.AR_EOB_EOBAdditionalComments = null;
            form1.AR_Costs_Approved_CalculatedBenefit = null;
            form1.AR_Costs_Approved_Benefit = null;
            form1.AR_Costs_Approved_ReasonCode = null;
            form1.AR_Costs_Approved_ReasonDescription = null;
            form1.AR_Costs_Approved_AdjusterResponseExplanation = null;
            form1.NameOfAdjusterOnPDF = null;
            form1.Part4_AR_Approved_Part_WeeklyHours1 = null;
            form1.Part4_AR_Approved_Part_MonthlyHours1 = null;
            form1.Part4_AR_Approved_Part_HourlyRate1 = null;
            form1.Part4_AR_Approved_Part_Benefit1 = null;
            form1.Part4_AR_Approved_Part_ReasonCode1 = null;
            form1.Part4_AR_Approved_Part_ReasonDescription1 = null;
            form1.Part4_AR_Approved_Part_WeeklyHours2 = null;
            form1.Part4_AR_Approved_Part_MonthlyHours2 = null;
            form1.Part4_AR_Approved_Part_HourlyRate2 = null;
            form1.Part4_AR_Approved_Part_Benefit2 = null;
            form1.Part4_AR_Approved_Part_ReasonCode2 = null;
            form1.Part4_AR_Approved_Part_ReasonDescription2 = null;
            form1.Part4_AR_Approved_Part_WeeklyHours3 = null;
            form1.Part4_AR_Approved_Part_MonthlyHours3 = null;
            form1.Part4_AR_Approved_Part_HourlyRate3 = null;
            form1.Part4_AR_Approved_Part_Benefit3 = null;
            form1.Part4_AR_Approved_Part_ReasonCode3 = null;
            form1.Part4_AR_Approved_Part_ReasonDescription3 = null;
            // The entity save comes before the raw SQL, the same order UpdateForm1Reply uses.
            DbContext.SaveChanges();
            // ACS line items
            var qry = string.Empty;
            // Unlike the update path, this statement matches every FORM1_Parts123 row of the
            // report, with no per-item filter.
            qry += $"UPDATE FORM1_Parts123 " +
                   $"SET " +
                   $" AttendantCareServices_Item_Approved_Minutes = null, " +
                   $" AttendantCareServices_Item_Approved_TimesPerWeek = null, " +
                   $" AttendantCareServices_Item_Approved_TotalMinutes = null, " +
                   $" AttendantCareServices_Item_Approved_ReasonCode = null, " +
                   $" AttendantCareServices_Item_Approved_ReasonDescription = null, " +
                   $" AttendantCareServices_Item_Approved_IsItemDeclined = null " +
                   $"where ReportID = {docId}";
            ExecNoDataQuery(qry, 30);
            return true;
        }

        /// <summary>
        /// Records a full denial without a reply document. Adjuster and claimant fields are copied
        /// from the form's own entries, every approved amount is set to zero, and every attendant
        /// care item of the report is marked declined. It returns false without changes when either
        /// row is missing.
        /// </summary>
        private bool SetForm1NotApproved(long docId, string hcaiNumber, DateTime adjReplyDate)
        {
            var form1 = DbContext.FORM1.FirstOrDefault(d => d.ReportID == docId);
            var pw = DbContext.PaperWorks.FirstOrDefault(d => d.ReportID == docId);
            if (form1 == null || pw == null) return false;
            // As in UpdateForm1Reply, only the date is stored, with status 2 for replied and a
            // fixed "Not Approved" result.
            pw.ReplyDate = adjReplyDate.Date;
            pw.ReportStatus = 2;
            pw.RepliedAs = "Not Approved";
            pw.HCAIDocumentNumber = hcaiNumber;
            // Here the adjuster reply date, not a submission date, is the base for the sent date
            // and the due date and time.
            if (pw.SentDate == null) // For historical replies
            {
                var timeToAdd = adjReplyDate.ToString("hh:mm:ss tt");
                var dueDateTime = GetOcfDueDate(DocumentType.AccidentBenefitsApplicationForm1, adjReplyDate, timeToAdd);
                pw.DueDate = dueDateTime.Date;
                pw.DueTime = DateTime.Parse(timeToAdd);
                pw.SentDate = adjReplyDate.Date;
            }
            // Both submission and response times are taken from the clock when this runs, not from
            // adjReplyDate.
            form1.AR_SubmissionTime = DateTime.Now;
            form1.AR_InDispute = string.Empty;
            form1.AR_AttachmentsReceivedDate = null;
            // The signing adjuster is taken from the MVAA name fields already stored on the form.
            form1.AR_SigningAdjusterName_FirstName = form1.MVAAFirstName;
            form1.AR_SigningAdjusterName_LastName = form1.MVAALastName;
            form1.AR_AdjusterResponseTime = DateTime.Now;
            form1.AR_ArchivalStatus = string.Empty;
            // The claimant block is copied from the form's CI fields; there is no separate second
            // address line or extension, so those get empty strings.
            form1.AR_Claimant_Name_FirstName = form1.CIFirstName;
            form1.AR_Claimant_Name_MiddleName = form1.CIMiddleName;
            form1.AR_Claimant_Name_LastName = form1.CILastName;
            form1.AR_Claimant_DateOfBirth = form1.CIDOB;
            form1.AR_Claimant_Gender = form1.CIGender;
            form1.AR_Claimant_Extension = string.Empty;
            form1.AR_Claimant_Address_StreetAddress1 = form1.CIAddress;
            form1.AR_Claimant_Address_StreetAddress2 = string.Empty;
            form1.AR_Claimant_Address_City = form1.CICity;
            form1.AR_Claimant_Address_Province = form1.CIProvince;
            form1.AR_Claimant_Address_PostalCode = form1.CIPostalCode;
            form1.AR_EOB_EOBAdditionalComments = string.Empty;
            // Amounts are set to 0 and texts to empty strings rather than null. ResetForm1Adj is
            // the method that uses null to mean no reply.
            form1.AR_Costs_Approved_CalculatedBenefit = 0;
            form1.AR_Costs_Approved_Benefit = 0;
            form1.AR_Costs_Approved_ReasonCode = string.Empty;
            form1.AR_Costs_Approved_ReasonDescription = string.Empty;
            form1.AR_Costs_Approved_AdjusterResponseExplanation = string.Empty;
            // The PDF name joins the first and last names with one space, which leaves a stray
            // space at the start or end when one of them is empty.
            form1.NameOfAdjusterOnPDF = form1.MVAAFirstName + " " + form1.MVAALastName;
            // All three numbered Part4 slots are zeroed, whether or not the form has three cost
            // items.
            form1.Part4_AR_Approved_Part_WeeklyHours1 = 0;
            form1.Part4_AR_Approved_Part_MonthlyHours1 = 0;
            form1.Part4_AR_Approved_Part_HourlyRate1 = 0;
            form1.Part4_AR_Approved_Part_Benefit1 = 0;
            form1.Part4_AR_Approved_Part_ReasonCode1 = string.Empty;
            form1.Part4_AR_Approved_Part_ReasonDescription1 = string.Empty;
            form1.Part4_AR_Approved_Part_WeeklyHours2 = 0;
            form1.Part4_AR_Approved_Part_MonthlyHours2 = 0;
            form1.Part4_AR_Approved_Part_HourlyRate2 = 0;
            form1.Part4_AR_Approved_Part_Benefit2 = 0;
            form1.Part4_AR_Approved_Part_ReasonCode2 = string.Empty;
            form1.Part4_AR_Approved_Part_ReasonDescription2 = string.Empty;
            form1.Part4_AR_Approved_Part_WeeklyHours3 = 0;
            form1.Part4_AR_Approved_Part_MonthlyHours3 = 0;
            form1.Part4_AR_Approved_Part_HourlyRate3 = 0;
            form1.Part4_AR_Approved_Part_Benefit3 = 0;
            form1.Part4_AR_Approved_Part_ReasonCode3 = string.Empty;
            form1.Part4_AR_Approved_Part_ReasonDescription3 = string.Empty;
            // As in the other methods, the entity changes are saved before the SQL step.
            DbContext.SaveChanges();
            // ACS line items
            var qry = string.Empty;
            // Every attendant care row of the report gets zero minutes, empty reason fields and a
            // declined flag of 1, with no per-item filter.
            qry += $"UPDATE FORM1_Parts123 " +
                   $"SET " +
                   $" AttendantCareServices_Item_Approved_Minutes = 0, " +
                   $" AttendantCareServices_Item_Approved_TimesPerWeek = 0, " +
                   $" AttendantCareServices_Item_Approved_TotalMinutes = 0, " +
                   $" AttendantCareServices_Item_Approved_ReasonCode = '', " +
                   $" AttendantCareServices_Item_Approved_ReasonDescription = '', " +
                   $" AttendantCareServices_Item_Approved_IsItemDeclined = 1 " +
                   $"where ReportID = {docId}";
            ExecNoDataQuery(qry, 30);
            return true;
        }

        #endregion Internal Use
    }
}
