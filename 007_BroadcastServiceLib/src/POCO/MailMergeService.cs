/*
 * Fills text or HTML templates with business, patient, invoice and PaperWork data read through
 * UniversalCPR. MergeToText hands off to MergeToHtml, which builds a MailMergeRecord from the
 * first Business_Center row, the client with the given id, and one invoice or PaperWork row. When
 * a caller supplies its own IMergeDataSource, the business and patient values are copied onto it
 * and it becomes the merge source instead. MailMerge then replaces each «Name» placeholder, in
 * plain or HTML-entity form, with the matching property value found by reflection. Each lookup
 * opens and disposes its own UniversalCPR unit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Dynamic;
using MailerSmtp.Utils;
using Veldenia.Models;
using System.Reflection;
using System.Globalization;

namespace BroadcastServiceLib.POCO
{
    public class MailMergeService
    {
        /// <summary>
        /// Connection settings passed to UniversalCPR.Open on every lookup; they are fixed at
        /// construction.
        /// </summary>
        private readonly string _serverName;
        private readonly string _dbName;

        public MailMergeService(string serverName, string dbName)
        {
            _serverName = serverName;
            _dbName = dbName;
        }

        /// <summary>
        /// Same merge as MergeToHtml, with optional newline stripping; a null result from a failed
        /// merge is passed through unchanged.
        /// </summary>
        public string MergeToText(string xamlTemplate, long patientId = 0, bool removeNewLines=false, IMergeDataSource mergeDataObject = null, double invoiceId = 0, double? reportId = null)
        {
            if (string.IsNullOrEmpty(xamlTemplate)) return string.Empty; 
            var result = MergeToHtml(xamlTemplate, patientId, mergeDataObject, invoiceId, reportId);
            if (result != null && removeNewLines)
            {
                // Only exact Environment.NewLine sequences are removed, so a line break written
                // differently stays in the text.
                result = result.Replace(Environment.NewLine, "");
            }
            return result;
        }

        public string MergeToHtml(string htmlTemplate, long patientId, IMergeDataSource mergeDataObject = null, double invoiceId=0, double? reportId = null)
        {
            if (string.IsNullOrEmpty(htmlTemplate)) return string.Empty;
            try
            {
               
                // A patientId of 0 skips the client lookup and leaves the patient fields as empty
                // strings.
                var commonData = patientId == 0 ? GetCommonData() : GetCommonData(patientId);
                // A positive invoiceId wins over reportId, so when both are given only the invoice
                // fields are filled.
                if (invoiceId > 0)
                {
                    using (var uow = UniversalCPR.Open(_serverName, _dbName))
                    {
                        InvoceGeneralInfo invInfo = uow.InvoceGeneralInfoes.FirstOrDefault(inv => inv.InvoiceID == invoiceId);
                        if (invInfo != null)
                        {

                            // Currency uses en-US formatting, so 1234.5 becomes "$1,234.50";
                            // missing totals and dates become empty strings.
                            commonData.InvoiceTotal = invInfo.InvoiceTotal.HasValue ? invInfo.InvoiceTotal.Value.ToString("C", CultureInfo.CreateSpecificCulture("en-US")) : "";
                            commonData.InvoiceNumber = invInfo.InvoiceID.ToString();
                            commonData.InvoiceDate = invInfo.InvoiceDate.HasValue ? invInfo.InvoiceDate.Value.ToString("MM/dd/yyyy",CultureInfo.InvariantCulture) : "";
                            commonData.InvoiceMemo = invInfo.InvoiceComments;
                        }
                    }
                }
                else if (reportId.HasValue)
                {
                    using (var uow = UniversalCPR.Open(_serverName, _dbName))
                    {
                        PaperWork invInfo = uow.PaperWorks.FirstOrDefault(inv => inv.ReportID == reportId.Value);
                        if (invInfo != null)
                        {
                            commonData.PredTotal = invInfo.PlanTotal.HasValue ? invInfo.PlanTotal.Value.ToString("C", CultureInfo.CreateSpecificCulture("en-US")) : "" ;
                            commonData.PredNumber = invInfo.ReportID.ToString();
                            commonData.PredDate = invInfo.CreateDate.HasValue
                                ? invInfo.CreateDate.Value.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)
                                : "";
                            commonData.PredMemo = invInfo.PComments;
                        }
                    }
                }

                IDictionary<string, object> expandoDict = new ExpandoObject();
                foreach (PropertyInfo propInfo in commonData.GetType().GetProperties())
                {
                    expandoDict[propInfo.Name] = propInfo.GetValue(commonData, null);
                }
                object itemSource;
                // With a caller's object, only the ten business and patient values are copied onto
                // it, so the invoice and Pred values loaded above are not merged unless that
                // object has them itself.
                if (mergeDataObject != null)
                {
                    mergeDataObject.BusinessAddress = commonData.BusinessAddress;
                    mergeDataObject.BusinessEmail = commonData.BusinessEmail;
                    mergeDataObject.BusinessFax = commonData.BusinessFax;
                    mergeDataObject.BusinessName = commonData.BusinessName;
                    mergeDataObject.BusinessPhone = commonData.BusinessPhone;
                    mergeDataObject.PatientEmail = commonData.PatientEmail;
                    mergeDataObject.PatientFirstName = commonData.PatientFirstName;
                    mergeDataObject.PatientLastName = commonData.PatientLastName;
                    mergeDataObject.BusinessLogo = commonData.BusinessLogo;
                    mergeDataObject.BusinessLink = commonData.BusinessLink;
                    itemSource = mergeDataObject;
                }
                else
                {
                    itemSource = commonData;
                }
                // do the actual replacement
                return MailMerge(htmlTemplate, itemSource); 
            }
            catch (Exception)
            {
            }
            // Any exception from the lookups or the merge is caught and ends here, so callers
            // receive null instead of an exception.
            return null;
        }

        /// <summary>
        /// Goes through every public property of the source's runtime type, not just
        /// IMergeDataSource, so extra properties such as appointment fields also become
        /// placeholders.
        /// </summary>
        private static string MailMerge(string htmlTemplate, object itemsSource)
        {
            var props = itemsSource.GetType().GetProperties();
            var result = htmlTemplate;
            foreach (var propertyInfo in props)
            {
                // Null property values turn into an empty string; other values use their default
                // ToString, so a DateTime property prints in the current culture's format.
                string val = GetPropertyValue(itemsSource, propertyInfo.Name, "").ToString();
                // Matching is case-sensitive on the exact property name: with PatientFirstName set
                // to "Ann", "Dear «PatientFirstName»" becomes "Dear Ann", but «patientfirstname»
                // is left as is.
                result = result.Replace("«" + propertyInfo.Name + "»", val);
                result = result.Replace("«<strong>" + propertyInfo.Name + "</strong>»", "<strong>" + val + "</strong>");

                // The same two patterns again for templates where an HTML editor stored the
                // guillemets as &laquo; and &raquo; entities.
                result = result.Replace("&laquo;" + propertyInfo.Name + "&raquo;", val);
                result = result.Replace("&laquo;<strong>" + propertyInfo.Name + "</strong>&raquo;", "<strong>" + val + "</strong>");
   
            }
            return result;
        }

        /// <summary>
        /// Looks the property up again by name, ignoring case, and returns nullValue when no
        /// property matches or its value is null.
        /// </summary>
        private static object GetPropertyValue(object itemSource, string name, object nullValue = null)
        {
            var res = nullValue;
            // If two properties differ only in case, the first one returned by reflection is used.
            var prop = itemSource.GetType().GetProperties().FirstOrDefault(p =>p.Name.ToLower() == name.ToLower());
            if (prop != null)
            {
                res = prop.GetValue(itemSource, null) ?? nullValue;
            }
            return res;
        }
        #region Private Members

        private MailMergeRecord GetCommonData()
        {
            Business_Center businessCenter;
            using (var db = UniversalCPR.Open(_serverName, _dbName))
            {
                businessCenter = db.Business_Center.FirstOrDefault();
            }

            // Without a Business_Center row there is nothing to merge, so callers get null.
            if (businessCenter == null) return null;

            // Address parts are joined with single spaces, and a null part adds nothing but its
            // space. The logo comes from BrandImage if it has at least 16 bytes, else from
            // LogoImage under the same test, else it is empty; either image is passed through
            // ImageHelper.ConvertImage2String.
            var item = new MailMergeRecord
            {
                PatientFirstName = string.Empty,
                PatientLastName = string.Empty,
                PatientEmail = string.Empty,
                InvoiceNumber =  string.Empty,
                InvoiceDate = string.Empty,
                InvoiceMemo = string.Empty,
                InvoiceTotal = string.Empty,
                PredDate = string.Empty,
                PredMemo = string.Empty,
                PredTotal = string.Empty,
                PredNumber = string.Empty,
                BusinessName = businessCenter.BusinessName,
                BusinessAddress = businessCenter.Address + " " + businessCenter.City + " " + businessCenter.Province + " " + businessCenter.PostalCode,
                BusinessPhone = businessCenter.PNLine1,
                BusinessEmail = businessCenter.Email,
                BusinessFax = businessCenter.Fax,
                BusinessLogo =
                    businessCenter.BrandImage != null && businessCenter.BrandImage.Length >= 16
                        ? ImageHelper.ConvertImage2String(businessCenter.BrandImage)
                        : businessCenter.LogoImage != null && businessCenter.LogoImage.Length >= 16
                            ? ImageHelper.ConvertImage2String(businessCenter.LogoImage)
                            : string.Empty,
                BusinessLink = string.Empty
            };
            return item;
        }

        /// <summary>
        /// Builds the business-only record first, then overlays the patient fields from the client
        /// whose client_id matches.
        /// </summary>
        private MailMergeRecord GetCommonData(long patientId)
        {
            var item = GetCommonData();
            
            if (item == null) return null;
            
            using (var db = UniversalCPR.Open(_serverName, _dbName))
            {
                Client client = db.Clients.FirstOrDefault(p => p.client_id == patientId);
                // An unknown patient id still returns the business data, with the patient fields
                // left empty.
                if (client == null) return item;
                item.PatientFirstName = client.first_name;
                item.PatientLastName = client.last_name;
                // The email is trimmed only when present; a null email stays null and later merges
                // as an empty string.
                item.PatientEmail = client.Email != null ? client.Email.Trim() : client.Email;
            }
            return item;
        }

        /// <summary>
        /// Holds the ten IMergeDataSource values that MergeToHtml copies onto a caller's merge
        /// object.
        /// </summary>
        private class MailMergeRecordBase : IMergeDataSource
        {
            public string PatientEmail { get; set; }
            public string PatientFirstName { get; set; }
            public string PatientLastName { get; set; }
            public string BusinessName { get; set; }
            public string BusinessAddress { get; set; }
            public string BusinessPhone { get; set; }
            public string BusinessEmail { get; set; }
            public string BusinessFax { get; set; }
            public string BusinessLink { get; set; }
            public string BusinessLogo { get; set; }
        }

        /// <summary>
        /// Adds the invoice and Pred fields, which are filled from an InvoceGeneralInfo or
        /// PaperWork row and are empty strings otherwise.
        /// </summary>
        private class MailMergeRecord: MailMergeRecordBase
        {
            public string InvoiceNumber { get; set; }
            public string InvoiceDate { get; set; }
            public string InvoiceMemo { get; set; }
            public string InvoiceTotal { get; set; }

            public string PredNumber { get; set; }
            public string PredDate { get; set; }
            public string PredMemo { get; set; }
            public string PredTotal { get; set; }
        }
        #endregion
    }
}
