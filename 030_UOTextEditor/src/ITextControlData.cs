using System.Runtime.InteropServices;
using System;

namespace UOTextEditor
{
    /// <summary>
    /// An interface that represents data of a TextControl document.
    /// </summary>
    [Guid("A244B876-BB2B-4C54-948C-EF652603F80F")]
    public interface ITextControlData
    {
        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The user name.
        /// </summary>
        [DispId(200)]
        string UserName { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The user password.
        /// </summary>
        [DispId(201)]
        string UserPassword { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The name of the application server.
        /// </summary>
        [DispId(202)]
        string ServerName { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The name of the database.
        /// </summary>
        [DispId(203)]
        string DbName { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The name of the application calling the TextControl servise.
        /// </summary>
        [DispId(204)]
        string CalledFromName { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The parameters of the call TextControl servise.
        /// </summary>
        [DispId(205)]
        string TxParamCall { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The id of clients of an ZENREVIA application.
        /// </summary>
        [DispId(206)]
        string ClientId { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The id of the ZENREVIA application's cases.
        /// </summary>
        [DispId(207)]
        string CaseId { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The id of a document.
        /// </summary>
        [DispId(208)]
        string TxDocId { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The name of a document.
        /// </summary>
        [DispId(209)]
        string TxDocName { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The date a document has been created.
        /// </summary>
        [DispId(210)]
        DateTime TxDocCreatedDate { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The date a document has been sent.
        /// </summary>
        [DispId(211)]
        DateTime TxDocSentDate { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The date a document has been replied.
        /// </summary>
        [DispId(212)]
        DateTime TxDocReplyDate { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The document memo.
        /// </summary>
        [DispId(213)]
        string TxDocMemo { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The id of the staff member.
        /// </summary>
        [DispId(214)]
        string TxStaffId { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The status of a document.
        /// </summary>
        [DispId(215)]
        string TxStatus { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The id of a book record to be attached to a document as text.
        /// </summary>
        [DispId(216)]
        string TxBookId { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The id of the ZENREVIA application's preset that a new document needs to be created from.
        /// </summary>
        [DispId(217)]
        string TxPresetId { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The name of the ZENREVIA preset that a new document needs to be created from.
        /// </summary>
        [DispId(218)]
        string TxPresetName { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The description of a preset.
        /// </summary>
        [DispId(219)]
        string TxDescription { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The id of a preset list.
        /// </summary>
        [DispId(220)]
        string PresetListId { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// The status of a preset.
        /// </summary>
        [DispId(221)]
        string Status { get; set; }

        /// <summary>
        /// The number is used to identify this property as member of a client software.
        /// Gets value that inducates if the document is called from the dependent application and then 
        /// it loaded in multi doc tab
        /// </summary>
        [DispId(222)]
        string InTabLoaded { get; set; }

        /// <summary>
        /// The is receiving edit mode.
        /// </summary>
        string EditMode { get; set; }
    }
}
