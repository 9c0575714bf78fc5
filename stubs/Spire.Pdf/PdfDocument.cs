// Stand-in for Spire.PDF (PdfDocument, PdfSecurity): loads, password-protects and saves a PDF through PDFsharp.
using System;
using System.IO;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Security;
using Spire.Pdf.Security;

namespace Spire.Pdf
{
    public class PdfDocument : IDisposable
    {
        private PdfSharp.Pdf.PdfDocument _document;

        public PdfSecurity Security { get; } = new PdfSecurity();

        public void LoadFromStream(Stream stream) => _document = PdfReader.Open(stream, PdfDocumentOpenMode.Modify);

        public void SaveToStream(Stream stream)
        {
            Security.ApplyTo(_document);
            _document.Save(stream, false);
        }

        public void Dispose() => _document?.Dispose();
    }
}

namespace Spire.Pdf.Security
{
    [Flags]
    public enum PdfPermissionsFlags
    {
        Default = 0,
        Print = 4,
        EditContent = 8,
        CopyContent = 16,
        EditAnnotations = 32,
        FillFields = 256,
        AssembleDocument = 1024,
        FullQualityPrint = 2048
    }

    public enum PdfEncryptionKeySize
    {
        Key40Bit,
        Key128Bit,
        Key256Bit
    }

    /// <summary>Keeps the passwords and rights until the document is saved.</summary>
    public class PdfSecurity
    {
        private string _userPassword, _ownerPassword;
        private PdfPermissionsFlags _permissions;
        private PdfEncryptionKeySize _keySize;
        private bool _encrypt;

        public void Encrypt(string userPassword, string ownerPassword, PdfPermissionsFlags permissions, PdfEncryptionKeySize keySize)
        {
            _userPassword = userPassword;
            _ownerPassword = ownerPassword;
            _permissions = permissions;
            _keySize = keySize;
            _encrypt = true;
        }

        internal void ApplyTo(PdfSharp.Pdf.PdfDocument document)
        {
            if (!_encrypt) return;
            var settings = document.SecuritySettings;
            var handler = document.SecurityHandler;
            if (_keySize == PdfEncryptionKeySize.Key40Bit) handler.SetEncryptionToV1();
            else if (_keySize == PdfEncryptionKeySize.Key128Bit) handler.SetEncryptionToV2With128Bits();
            else handler.SetEncryptionToV5(true);
            settings.UserPassword = _userPassword;
            settings.OwnerPassword = _ownerPassword;
            settings.PermitPrint = _permissions.HasFlag(PdfPermissionsFlags.Print);
            settings.PermitFullQualityPrint = _permissions.HasFlag(PdfPermissionsFlags.FullQualityPrint);
            settings.PermitExtractContent = _permissions.HasFlag(PdfPermissionsFlags.CopyContent);
            settings.PermitModifyDocument = _permissions.HasFlag(PdfPermissionsFlags.EditContent);
            settings.PermitAnnotations = _permissions.HasFlag(PdfPermissionsFlags.EditAnnotations);
            settings.PermitFormsFill = _permissions.HasFlag(PdfPermissionsFlags.FillFields);
            settings.PermitAssembleDocument = _permissions.HasFlag(PdfPermissionsFlags.AssembleDocument);
        }
    }
}
