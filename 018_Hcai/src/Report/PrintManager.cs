/*
 * Turns HCAI document rows or a single form's data into report output, opening the report designer
 * or viewer, printing, or exporting a PDF. PrintList picks a list template from the list type and
 * queue. It maps each row through Prepare, sorts the rows by status date, totals the amounts and,
 * for failed submissions, fills error details on the matching rows. PrintOcfDocument builds a
 * single-form template name from a queue prefix and the form type. Both callers switch to designer
 * mode when CommonData.IsSa is set and an Alt key is held, then hand off to PrintData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Pelterel.HcaiPms.Client.Enums;
using Hcai.Models;
using Hcai.Report.Model.Lists;
using Hcai.Stimulsoft;
using Hcai.Resources;
using Veldenia.Models;

namespace Hcai.Report
{
    public static class PrintManager
    {
        /// <summary>
        /// Maps an OCF type code, ignoring case, to its report label; for example "ocf21b" gives
        /// "OCF21 B" and an unknown code gives an empty string. PrintList relies on this same
        /// mapping to match failed documents against prepared rows.
        /// </summary>
        private static string OcfType4Report(string ocfType)
        {
            switch (ocfType.ToUpper())
            {
                case "OCF18":
                    return "OCF18";
                case "OCF23":
                    return "OCF23";
                case "OCF21B":
                    return "OCF21 B";
                case "OCF21C":
                    return "OCF21 C";
                case "FORM1":
                    return "FORM1";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Builds one report row from a table line item; PrintList calls it once for each document.
        /// </summary>
        private static ReportDoc Prepare(this HcaiTableLineItem item)
        {
            // Keeps only the text before the first underscore, so "1234_2" becomes "1234"; this
            // shortened id is used for both CaseId and PatientName.
            var caseId = item.CaseID.Contains("_") ? item.CaseID.Split(new[] { '_' })[0] : item.CaseID;
            // A status from 0 to 15 is cast to HcaiStatus to get its display name; any other value
            // is shown as the raw number.
            var result = new ReportDoc
            {
                OcfId = item.OCFID,
                OcfType = OcfType4Report(item.OCFType),
				HcaiStatus = item.OCFStatus,
                OcfStatus = item.OCFStatus >= 0 && item.OCFStatus <= 15 ? HcaiStatusHelper.ToName((HcaiStatus)item.OCFStatus) : string.Format("{0}", item.OCFStatus),
                StatusDate = item.StatusDate,
                DocumentDate = item.DocumentDate,
                MvaInsurer = item.MVAInsName,
                AdjusterName = (item.MVAALastName) + " " + item.MVAAFirstName,
                PatientName = item.last_name + ", " + item.first_name + " (" + caseId + ")",
                CaseId = caseId,
                Total = item.Total,
                ATotal = item.ATotal,
                HcaiNumber = item.HCAINumber,
                Category = item.CategoryName
            };
            // This switch compares the type exactly, not upper-cased. A plan with a positive
            // PlanNo gets that number as its reference. An invoice gets its OCFID padded to seven
            // digits, so 4521 becomes "0004521". Other types leave Reference unset.
            switch (item.OCFType)
            {
                case "OCF18":
                case "OCF23":
                    result.Reference = item.PlanNo != null && item.PlanNo.Value > 0 ? item.PlanNo.Value.ToString() : string.Empty;
                    break;
                case "OCF21B":
                case "OCF21C":
                    result.Reference = string.Format("{0:D7}", item.OCFID);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Feeds data to a template under the dictionary name "ReportData". Every exception,
        /// including the one for an unknown mode, is caught and shown through
        /// CommonData.ErrorMessage, so callers never see it.
        /// </summary>
        private static void PrintData(string repTemplateName, object data, ReportModeEnum mode, object owner, bool asDialog)
        {
            string dictName = "ReportData";
            try
            {
                switch (mode)
                {
                    case ReportModeEnum.Disign:
                        ReportManager.OpenDesigner(repTemplateName, dictName, data, owner, asDialog);
                        break;
                    case ReportModeEnum.Open:
                        ReportManager.OpenReport(repTemplateName, dictName, data, owner, asDialog);
                        break;
                    case ReportModeEnum.Print:
                        // If CreateReport returns null, the null-conditional operator skips
                        // printing.
                        ReportManager.CreateReport(repTemplateName, dictName, data)?.PrintWithWpf();
                        break;
                    case ReportModeEnum.Send:
                        var stiReport = ReportManager.GetReport(repTemplateName, dictName, data);
                        // Send mode writes the PDF under a fixed name in a "_SendEmail" folder
                        // inside the user's temp path.
                        var destinationPath1 = Path.Combine(Path.Combine(Path.GetTempPath(), "_SendEmail"),
                            "Invoice`s list.pdf");
                        stiReport.ExportDocument(global::Stimulsoft.Report.StiExportFormat.Pdf, destinationPath1);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
                }
            }
            catch (Exception ex)
            {
                CommonData.ErrorMessage(ex);
            }
        }

        /// <summary>
        /// Searched and Updated lists have their own templates whatever the queue. Otherwise the
        /// Adjudicator and Sent queues decide, so a FailedOnSubmit list in those queues still uses
        /// ListAdj or ListSd.
        /// </summary>
        public static void PrintList(HcaiTableLineItem[] docs, HcaiQueue queue, ListTypeEnum tipList, ReportModeEnum mode, object owner, bool asDialog, List<OcfDocFailedOnSubmit> failedOcfDocs = null)
        {
            var repTemplateName = "";
            switch (tipList)
            {
                case ListTypeEnum.Searched:
                    repTemplateName = "ListSearch.mrt";
                    break;
                case ListTypeEnum.Updated:
                    repTemplateName = "ListUpdated.mrt";
                    break;
                default:
                    switch (queue)
                    {
                        case HcaiQueue.Adjudicator:
                            repTemplateName = "ListAdj.mrt";
                            break;
                        case HcaiQueue.Sent:
                            repTemplateName = "ListSd.mrt";
                            break;
                        default:
                            repTemplateName = tipList == ListTypeEnum.FailedOnSubmit ? "ListSubmitFailed.mrt" : "ListRs.mrt";
                            break;
                    }
                    break;
            }

            // The time is read once, so the date part (abbreviated month, day, year) and the
            // 12-hour time in the failure title come from the same moment.
            var subTitleDateTime = DateTime.Now;
            // Items are ordered newest status date first. The totals sum Total and ATotal over
            // every input document and are then rounded with RoundTo.
            var list = new ReportList()
            {
                Title = tipList == ListTypeEnum.Updated ? "Updated documents" : tipList == ListTypeEnum.Searched ? "Search result" : tipList == ListTypeEnum.FailedOnSubmit ? $"Submission Failed documents on \"{subTitleDateTime:MMM d, yyyy} @{subTitleDateTime:hh:mm tt}\"" : queue.ToName(),
                Items = (from d in docs select d.Prepare()).OrderByDescending(d => d.StatusDate).ToList(),
                TotalProposed = docs.Sum(d => d.Total).RoundTo(),
                TotalApproved = docs.Sum(d => d.ATotal).RoundTo()
            };
            // Each failed document updates the first row with the same OCF id and mapped type;
            // failed documents with no matching row are ignored. Reason checks IsException first,
            // then IsRejectedSABS, and otherwise gives "Information Error". A status outside 0 to
            // 15 counts as 0 when the folder queue is derived.
            if (tipList == ListTypeEnum.FailedOnSubmit && failedOcfDocs != null)
            {
                foreach (var failedOcfDoc in failedOcfDocs)
                {
                    var listItem = list.Items.FirstOrDefault(d => d.OcfId == failedOcfDoc.Id && d.OcfType == OcfType4Report(failedOcfDoc.OcfType));
                    if (listItem != null)
                    {
                        listItem.Error = failedOcfDoc.Error;
                        listItem.Reason = failedOcfDoc.IsException ? "On Exception" : failedOcfDoc.IsRejectedSABS ? "Non SABS Complaint" : "Information Error";
                        var hcaiStatus = (HcaiStatus)(listItem.HcaiStatus >= 0 && listItem.HcaiStatus <= 15 ? listItem.HcaiStatus : 0);
                        listItem.Folder = hcaiStatus.GetQueue().ToName();
                    }
                }
            }

            // A user for whom IsSa is set and who holds either Alt key gets the designer instead
            // of the requested mode.
            PrintData(repTemplateName, list, (CommonData.IsSa && (Keyboard.IsKeyDown(System.Windows.Input.Key.LeftAlt) || Keyboard.IsKeyDown(System.Windows.Input.Key.RightAlt)) ? ReportModeEnum.Disign : mode), owner, asDialog);
        }

        /// <summary>
        /// The template name is the queue prefix followed by the form name; for example the Sent
        /// queue with "ocf21b" gives "SdOcf21b.mrt". Review shares the Rs prefix, and an unknown
        /// queue or form returns without any output.
        /// </summary>
        public static void PrintOcfDocument(object data, string ocfType, HcaiQueue queue, ReportModeEnum mode, object owner, bool asDialog)
        {
            string folder;
            string document;
            switch (queue)
            {
                case HcaiQueue.Rs:
                    folder = "Rs";
                    break;
                case HcaiQueue.Sf:
                    folder = "Sf";
                    break;
                case HcaiQueue.Sent:
                    folder = "Sd";
                    break;
                case HcaiQueue.Adjudicator:
                    folder = "Adj";
                    break;
                case HcaiQueue.Review:
                    folder = "Rs";
                    break;
                default:
                    return;
            }
            switch (ocfType.ToUpper())
            {
                case "FORM1":
                    document = "Form1";
                    break;
                case "OCF18":
                    document = "Ocf18";
                    break;
                case "OCF23":
                    document = "Ocf23";
                    break;
                case "OCF21B":
                    document = "Ocf21b";
                    break;
                case "OCF21C":
                    document = "Ocf21c";
                    break;
                default:
                    return;
            }

            PrintData(folder + document + ".mrt", data, (CommonData.IsSa && (Keyboard.IsKeyDown(System.Windows.Input.Key.LeftAlt) || Keyboard.IsKeyDown(System.Windows.Input.Key.RightAlt)) ? ReportModeEnum.Disign : mode), owner, asDialog);
        }
    }
}
