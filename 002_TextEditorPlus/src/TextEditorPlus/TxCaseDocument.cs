/*
 * Data record for a text document attached to a client's case. The constructor sets TxDocCreated
 * to today's date with no time part, while TxDocSentDate and TxDocReplyDate keep DateTime.MinValue
 * until assigned.
 */
using System;

namespace TextEditorPlus
{
    public class TxCaseDocument
    {
        public string TxDocOriginalName
        { get; set; }

        public int TxDocId { get; set; }
        public string CaseId { get; set; }
        public string TxDocName { get; set; }
        public DateTime TxDocCreated { get; set; }
        public DateTime TxDocSentDate { get; set; }
        public DateTime TxDocReplyDate { get; set; }
        public string TxDocMemo { get; set; }
        public string PresetListType { get; set; }
        public int TxStaffId { get; set; }
        public int TxStatus { get; set; }
        public long ClientId { get; set; }
        public int TxBookID { get; set; }
        public string TxVisitNo { get; set; }
        public bool Renamed { get; set; }

        public TxCaseDocument()
        {
            TxDocCreated = DateTime.Today;
        }

    }
}
