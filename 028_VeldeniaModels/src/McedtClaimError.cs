/*
 * Represents one rejected claim with up to five claim-level error codes, its line items and
 * billable items, and turns those codes into CodeInfo entries with descriptions looked up in the
 * OhipErrorCodes set of the given context. GetErrors passes each code to AddClaimErrorCode, which
 * drops empty codes and calls GetCodeInfo. Both static helpers are also used by
 * McedtClaimErrorItem and McedtErrorCodeItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class McedtClaimError 
    {
        public McedtClaimError()
        {
            McedtClaimErrorItems = new HashSet<McedtClaimErrorItem>();
            McedtBillableItems = new HashSet<McedtBillableItem>();
        }

        public int Id { get; set; }
        public int BatchClaimErrorId { get; set; }
        public string HealthNumber { get; set; }
        public string VersionCode { get; set; }
        public DateTime PatientDob { get; set; }
        public string AccountingNumber { get; set; }
        public string PaymentProgram { get; set; }
        public string Payee { get; set; }
        public string ReferringProviderNumber { get; set; }
        public string MasterNumber { get; set; }
        public DateTime? PatientAdmissionDate { get; set; }
        public string ReferringLabLicence { get; set; }
        public string ServiceLocationIndicator { get; set; }
        public string RegistrationNumber { get; set; }
        public string PatientLastName { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientSex { get; set; }
        public string ProvinceCode { get; set; }
        public string ErrorCode1 { get; set; }
        public string ErrorCode2 { get; set; }
        public string ErrorCode3 { get; set; }
        public string ErrorCode4 { get; set; }
        public string ErrorCode5 { get; set; }
        public bool? IsReconsiled { get; set; }

        public virtual McedtBatchClaimError McedtBatchClaimError { get; set; }
        public virtual ICollection<McedtClaimErrorItem> McedtClaimErrorItems { get; set; }
        public virtual ICollection<McedtBillableItem> McedtBillableItems { get; set; }


        public List<CodeInfo> GetErrors(UniversalCPR dbContext)
        {
            var codes = new List<CodeInfo>();
            // Fields are read in order, so results follow ErrorCode1 to ErrorCode5. With
            // ErrorCode1 "X1", ErrorCode2 null and ErrorCode3 "X2", the list holds "X1" then "X2".
            // A code repeated in two fields appears twice, and each non-empty code costs one
            // lookup.
            var errorCodes = new[] { ErrorCode1, ErrorCode2, ErrorCode3, ErrorCode4, ErrorCode5 };
            foreach (var errorCode in errorCodes)
            {
                AddClaimErrorCode(codes, errorCode, dbContext);
            }//foreach 

            return codes;
        }//GetErrors

        public static void AddClaimErrorCode(List<CodeInfo> list,string errorCode, UniversalCPR dbContext)
        {
            // Null or empty codes add nothing, so the list never holds a blank entry.
            if (string.IsNullOrEmpty(errorCode))
                return;

            list.Add(GetCodeInfo(errorCode, dbContext));
        }//AddClaimErrorCode

        public static CodeInfo GetCodeInfo(string code,UniversalCPR dbContext, string defaultDescription= "Unknown")
        {
            // Matches Code exactly as given, with no trimming. If the table holds duplicates, it
            // takes whichever matching row the query returns first.
            var codeItem = dbContext.OhipErrorCodes.FirstOrDefault(c => c.Code == code);
            // A missing row or a null Description falls back to defaultDescription, and a null or
            // empty defaultDescription falls back again to "Unknown", so Description is never
            // null.
            var result = new CodeInfo() { Code = code, Description = codeItem?.Description ?? (!string.IsNullOrEmpty(defaultDescription) ? defaultDescription : "Unknown") };
            return result;
        }
    }
}
