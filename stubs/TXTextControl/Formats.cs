// Stand-in for TX Text Control (commercial, not served): document formats, load and save settings, simple enums.
using System;

namespace TXTextControl
{
    /// <summary>
    /// Plain enums and value holders: the controls here ignore every load and save setting except
    /// LoadedFile and SavedFile, which are set after a load or save from a path, whereas the
    /// library's options shape loading and saving.
    /// </summary>
    public enum StreamType { All, InternalFormat, InternalUnicodeFormat, AdobePDF, RichTextFormat, MSWord, WordprocessingML, SpreadsheetML, HTMLFormat, CSSFormat, PlainText }

    public enum StringStreamType { HTMLFormat, RichTextFormat, PlainText, CSSFormat, XMLFormat }

    public enum BinaryStreamType { InternalFormat, InternalUnicodeFormat, MSWord, WordprocessingML, AdobePDF, SpreadsheetML }

    public enum ApplicationFieldFormat { None, MSWord, MSWordTXFormFields }

    public enum ReportingMergeBlockFormat { None, NestedMergeFieldsAndImages, SubTextParts }

    [Flags]
    public enum CssSaveMode { None = 0, InlineStyle = 1, IntermediateLayer = 2 }

    public enum ImageSaveMode { Inline, SaveAsFile, SaveAsData }

    public enum OmittedContent { None }

    public enum HighlightMode { Never, Activated, Always, Temporary }

    public enum ViewMode { PageView, Normal, SimpleControl }

    public enum EditMode { Edit, ReadAndSelect, ReadOnly }

    public enum FormulaReferenceStyle { A1, R1C1 }

    public enum ListType { None, Numbered, Bullets }

    public enum NumberFormat { ArabicNumbers, CapitalLetters, Letters, RomanNumbers, SmallRomanNumbers }

    public class LoadSettings
    {
        public ApplicationFieldFormat ApplicationFieldFormat { get; set; }
        public bool LoadSubTextParts { get; set; }
        public ReportingMergeBlockFormat ReportingMergeBlockFormat { get; set; }
        public bool LoadImages { get; set; }
        public bool LoadDocumentBackColor { get; set; }
        public bool LoadHypertextLinks { get; set; }
        public bool ValidateFormat { get; set; }
        /// <summary>Path of the file loaded with these settings; set by the load.</summary>
        public string LoadedFile { get; set; }
    }

    public class SaveSettings
    {
        public CssSaveMode CssSaveMode { get; set; }
        public ImageSaveMode ImageSaveMode { get; set; }
        public bool SaveDocumentBackColor { get; set; }
        public OmittedContent OmittedContent { get; set; }
        /// <summary>Path of the file saved with these settings; set by the save.</summary>
        public string SavedFile { get; set; }
    }

    public class LicenseLevelException : Exception
    {
        public LicenseLevelException(string message) : base(message) { }
    }
}
