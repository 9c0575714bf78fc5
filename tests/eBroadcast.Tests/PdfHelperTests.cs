/*
 * Tests PdfHelper's handling of attachments: GetFileName trims and shortens names, and
 * EncryptFileContent password-protects PDF content while handing other files back untouched.
 */
using System.IO;
using System.Text;
using DaltaVel.Utils;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace eBroadcast.Tests
{
    /// <summary>
    /// The attachment handling of the special starts (SendInvoice, SendPrintout): stored names and
    /// password protection of the PDFs.
    /// </summary>
    public class PdfHelperTests
    {
        /// <summary>
        /// Leading spaces and the run of separators before the extension are dropped, giving
        /// Report.pdf.
        /// </summary>
        [Theory]
        [InlineData("Invoice 12.pdf", "Invoice 12.pdf")]
        [InlineData("  Report.,:.pdf", "Report.pdf")]
        public void ShortNamesLoseOnlyTrailingSeparators(string name, string expected)
        {
            Assert.Equal(expected, PdfHelper.GetFileName(name));
        }

        [Fact]
        public void LongNamesAreCutToFiftyCharactersKeepingTheExtension()
        {
            // 56 letters plus .pdf is 60 characters; the result keeps .pdf, so the stem is cut to
            // 46.
            var name = new string('a', 56) + ".pdf";

            var result = PdfHelper.GetFileName(name);

            Assert.Equal(50, result.Length);
            Assert.EndsWith(".pdf", result);
        }

        [Fact]
        public void OtherFilesPassUnchanged()
        {
            var content = Encoding.UTF8.GetBytes("plain text");

            // Same checks identity: for a non-PDF name the very array passed in comes back.
            Assert.Same(content, PdfHelper.EncryptFileContent("notes.txt", content, "secret"));
        }

        [Fact]
        public void APdfOpensOnlyWithThePassword()
        {
            byte[] pdf;
            using (var document = new PdfDocument())
            using (var stream = new MemoryStream())
            {
                document.AddPage();
                document.Save(stream, false);
                pdf = stream.ToArray();
            }

            // The upper-case .PDF extension is still treated as a PDF.
            var protectedPdf = PdfHelper.EncryptFileContent("Invoice.PDF", pdf, "secret");

            // A wrong password fails to open the file; the password given to EncryptFileContent
            // opens its single page.
            Assert.Throws<PdfReaderException>(() => PdfReader.Open(new MemoryStream(protectedPdf), "wrong", PdfDocumentOpenMode.Import));
            using (var opened = PdfReader.Open(new MemoryStream(protectedPdf), "secret", PdfDocumentOpenMode.Import))
                Assert.Equal(1, opened.PageCount);
        }
    }
}
