using System;
using System.Runtime.InteropServices;

namespace UOTextEditor
{
    /// <summary>
    /// Defines a structure containing data of a TextControl document. 
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("A74684C6-8549-49B8-B160-FFEAEF5A7689")]
    public class TextControlData : ITextControlData
    {
        /// <summary>
        /// The user name.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// The user password.
        /// </summary>
        public string UserPassword { get; set; }

        /// <summary>
        /// The name of the application server.
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// The name of the database
        /// </summary>
        public string DbName { get; set; }

        /// <summary>
        /// The name of the application calling the TextControl servise.
        /// </summary>
        public string CalledFromName { get; set; }

        /// <summary>
        /// The parameters of the call TextControl servise.
        /// </summary>
        public string TxParamCall { get; set; }

        /// <summary>
        /// The id of an ZENREVIA client.
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// The id of the ZENREVIA case.
        /// </summary>
        public string CaseId { get; set; }

        /// <summary>
        /// The id of a document.
        /// </summary>
        public string TxDocId { get; set; }

        /// <summary>
        /// The name of the document.
        /// </summary>
        public string TxDocName { get; set; }

        /// <summary>
        /// The date a document has been created.
        /// </summary>
        public DateTime TxDocCreatedDate { get; set; }

        /// <summary>
        /// The date a document has been sent.
        /// </summary>
        public DateTime TxDocSentDate { get; set; }

        /// <summary>
        /// The date a document has been replied.
        /// </summary>
        public DateTime TxDocReplyDate { get; set; }

        /// <summary>
        /// The document memo.
        /// </summary>
        public string TxDocMemo { get; set; }

        /// <summary>
        /// The id of a staff.
        /// </summary>
        public string TxStaffId { get; set; }

        /// <summary>
        /// The status of a document.
        /// </summary>
        public string TxStatus { get; set; }

        /// <summary>
        /// The id of a book record assigned to a document.
        /// </summary>
        public string TxBookId { get; set; }

        /// <summary>
        /// The id of a preset.
        /// </summary>
        public string TxPresetId { get; set; }

        /// <summary>
        /// The name of a preset.
        /// </summary>
        public string TxPresetName { get; set; }

        /// <summary>
        /// The description of a preset.
        /// </summary>
        public string TxDescription { get; set; }

        /// <summary>
        /// The id of a preset list.
        /// </summary>
        public string PresetListId { get; set; }

        /// <summary>
        /// The status of a preset.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// If the document is multi doc tab.
        /// </summary>
        public string InTabLoaded { get; set; }

        /// <summary>
        /// The is receiving edit mode.
        /// </summary>
        public string EditMode { get; set; }
    }
}
