/*
 * Audit row recording a charge's state when an event happens. Add2Log builds a new, unsaved row
 * from a ClientCaseCharge, copying a subset of its fields. It stamps the row with the local time,
 * this machine's name, the given user and the event text.
 */
using System;

namespace Veldenia.Models
{
    public class ClientCaseCharges_Log
    {
        /// <summary>
        /// Add2Log does not set this field, so it stays at its default of 0 on the returned row.
        /// </summary>
        public decimal RecordID { get; set; }
        public System.DateTime RecordDateTime { get; set; }
        public decimal ChargeID { get; set; }
        public string CaseID { get; set; }
        public Nullable<System.DateTime> ChargeDate { get; set; }
        public string ItemID { get; set; }
        public string ItemDescription { get; set; }
        public Nullable<int> ItemQty { get; set; }
        public Nullable<double> ItemRate { get; set; }
        public Nullable<double> GST { get; set; }
        public Nullable<double> PST { get; set; }
        public string ItemServiceCode { get; set; }
        public string ItemMeasure { get; set; }
        public string ItemProviderID { get; set; }
        public string ItemAttribute { get; set; }
        public Nullable<double> InvoiceID { get; set; }
        public Nullable<double> ReportID { get; set; }
        public Nullable<short> BilledToStatus { get; set; }
        public string ChargeType { get; set; }
        public Nullable<double> BookID { get; set; }
        public Nullable<decimal> BlockID { get; set; }
        public string OHIPDiagCode { get; set; }
        public string OHIPRefDrNumber { get; set; }
        public Nullable<byte> OHIPManualReview { get; set; }
        public string OHIPStatus { get; set; }
        public Nullable<double> OHIPPaidAmt { get; set; }
        public Nullable<System.DateTime> OHIPFileDate { get; set; }
        public Nullable<int> OHIPaccountingNumber { get; set; }
        public Nullable<System.DateTime> OHIPAccountDate { get; set; }
        public string OHIPFileID { get; set; }
        public Nullable<System.DateTime> LastModifiedDate { get; set; }
        public string UserName { get; set; }
        public string ComputerName { get; set; }
        public string EventType { get; set; }
        public string OHIPErrorMsg { get; set; }

        /// <summary>
        /// The charge must not be null, because its fields are read at once. InvoiceID, ReportID,
        /// BookID, BlockID and LastModifiedDate are not copied and stay null.
        /// </summary>
        public static ClientCaseCharges_Log Add2Log(ClientCaseCharge charge, string evnt, string userName)
        {
            // The time is local machine time, not UTC. The charge's CaseType is stored as
            // ChargeType. BilledToStatus is 0 on every row, whatever the status of the charge.
            return new ClientCaseCharges_Log
            {
                RecordDateTime = DateTime.Now,
                UserName = userName,
                ComputerName = Environment.MachineName,
                ChargeID = charge.ChargeID,
                CaseID = charge.CaseID,
                ChargeDate = charge.ChargeDate,
                ChargeType = charge.CaseType,
                ItemID = charge.ItemID,
                ItemDescription = charge.ItemDescription,
                ItemServiceCode = charge.ItemServiceCode,
                ItemProviderID = charge.ItemProviderID,
                ItemAttribute = charge.ItemAttribute,
                ItemMeasure = charge.ItemMeasure,
                ItemQty = charge.ItemQty,
                ItemRate = charge.ItemRate,
                GST = charge.GST,
                PST = charge.PST,
                OHIPDiagCode = charge.OHIPDiagCode,
                OHIPManualReview = charge.OHIPManualReview,
                OHIPRefDrNumber = charge.OHIPRefDrNumber,
                EventType = evnt,
                OHIPStatus = charge.OHIPStatus,
                OHIPFileID = charge.OHIPFileID,
                OHIPaccountingNumber = charge.OHIPaccountingNumber,
                OHIPAccountDate = charge.OHIPAccountDate,
                OHIPPaidAmt = charge.OHIPPaidAmt,
                OHIPFileDate = charge.OHIPFileDate,
                OHIPErrorMsg = charge.OHIPErrorMsg,
                BilledToStatus = 0
            };
        }
    }
}
