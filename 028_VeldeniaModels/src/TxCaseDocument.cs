/*
 * Records one document on a case: name, memo, preset list type, status, staff and booking
 * references, and created, sent and reply dates. The three dates and the staff and booking ids are
 * nullable, so any of them may be absent.
 */
using System;

namespace Veldenia.Models
{
    public class TxCaseDocument
    {
        public decimal TxDocID { get; set; }
        public string CaseID { get; set; }
        public string TxDocName { get; set; }
        public DateTime? TxDocCreatedDate { get; set; }
        public DateTime? TxDocSentDate { get; set; }
        public DateTime? TxDocReplyDate { get; set; }
        public string TxDocMemo { get; set; }
        public string PresetListType { get; set; }
        public int? TxStaffID { get; set; }
        public int TxStatus { get; set; }
        public double? TxBookID { get; set; }
        public string TxVisitNo { get; set; }
        public string CreatedBy { get; set; }
        public string UserName { get; set; }
        public string ComputerName { get; set; }
    }
}
