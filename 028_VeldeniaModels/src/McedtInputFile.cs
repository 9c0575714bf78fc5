/*
 * Stores a received input file's metadata and its content in compressed form, with links to the
 * report and remittance records produced from it. The content is reached as raw bytes through
 * FileContextUncompressed, or as ASCII text through FileText, which is built on top of it; both
 * views write the same compressed column. ReconciledStatus combines the processing error, file
 * type and reconciliation flag into one code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Text;
using Veldenia.Models.Attributes;

namespace Veldenia.Models
{
    /// <summary>
    /// Input file manager entity
    /// </summary>
    public class McedtInputFile
    {
        public McedtInputFile()
        {
            McedtClaimErrorReportFiles = new HashSet<McedtClaimErrorReportFile>();
            McedtGenericGovernanceReportFiles = new HashSet<McedtGenericGovernanceReportFile>();
            McedtRemittanceAdviceFiles = new HashSet<McedtRemittanceAdviceFile>();
            McedtBatchEditReportFiles = new HashSet<McedtBatchEditReportFile>();
            McedtBatchRejectMessageFiles = new HashSet<McedtBatchRejectMessageFile>();
        }

        /// <summary>
        /// FileContent holds the compressed form; null or empty input maps to null in both
        /// directions, so an empty array is never stored or returned.
        /// </summary>
        [NotMapped]
        public byte[] FileContextUncompressed
        {
            get => FileContent == null || FileContent.Length == 0 ? null : FileContent.Decompress();
            set => FileContent = value == null || value.Length == 0 ? null : value.Compress();
        }

        /// <summary>
        /// A file type of "NA" shows as empty text.
        /// </summary>
        [NotMapped]
        [Sort("TypeFileText")]
        public string TypeFileText => TypeFile == "NA" ? string.Empty : TypeFile;

        /// <summary>
        /// Encoding.ASCII turns characters outside ASCII into '?', so non-ASCII text does not
        /// round-trip; an empty string is stored as null.
        /// </summary>
        [NotMapped]
        public string FileText
        {
            get
            {
                var bytes = FileContextUncompressed;
                return bytes == null || bytes.Length == 0 ? null : Encoding.ASCII.GetString(bytes);
            }
            set
            {
                var bytes = string.IsNullOrEmpty(value) ? null : Encoding.ASCII.GetBytes(value);
                FileContextUncompressed = bytes;
            }
        }

        /// <summary>
        /// Checks in priority order: any processing error gives 1 even when reconciled, a type of
        /// "NA" gives 0, then IsReconsiled true gives 2, false gives 3 and null gives 4.
        /// </summary>
        [NotMapped]
        public int ReconciledStatus //0- nor parsing result, 1-Parsing error, 2- Reconciled OK, 3- Reconciled with errors, 4- Unreconciled
        {
            get
            {
                if (!string.IsNullOrEmpty(ProcessingError))
                    return 1;
                if (TypeFile == "NA")
                    return 0;
                if (IsReconsiled == true)
                    return 2;
                if (IsReconsiled == false)
                    return 3;
                return 4;
            }
        }

        public int Id { get; set; }
        public string ResourceId { get; set; }
        public DateTime CreatedAt { get; set; }
        public string MOHUserId { get; set; }
        public string FileName { get; set; }
        public int FileSize { get; set; }
        public string ProviderName { get; set; }
        public string GroupNumber { get; set; }
        public bool? IsProcessed { get; set; }
        public DateTime? DateProcessed { get; set; }
        public string ProcessingError { get; set; }
        public bool? IsArchived { get; set; }
        public DateTime? DateArchived { get; set; }
        public byte[] FileContent { get; set; }
        public string Name { get; set; }
        public string TypeFile { get; set; }
        public int? HealthCareProviderNumber { get; set; }
        public string Subject { get; set; }
        public bool? IsReconsiled { get; set; }
        public DateTime RecievedDate { get; set; }

        public virtual ICollection<McedtClaimErrorReportFile> McedtClaimErrorReportFiles { get; set; }
        public virtual ICollection<McedtGenericGovernanceReportFile> McedtGenericGovernanceReportFiles { get; set; }
        public virtual ICollection<McedtRemittanceAdviceFile> McedtRemittanceAdviceFiles { get; set; }
        public virtual ICollection<McedtBatchEditReportFile> McedtBatchEditReportFiles { get; set; }
        public virtual ICollection<McedtBatchRejectMessageFile> McedtBatchRejectMessageFiles { get; set; }
    }
}
