/*
 * An external file's metadata: type, status, name, created, sent, reply and modified dates, memo,
 * client and case, storage path, load marker and uploader. The EXRC_Program collection holds the
 * programs that point at this file.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class ExternalFile
    {
        /// <summary>
        /// Initialises the program collection so it starts empty instead of null.
        /// </summary>
        public ExternalFile()
        {
            this.EXRC_Program = new HashSet<EXRC_Program>();
        }

        /// <summary>
        /// Decimal key, referenced by the nullable decimal EXRC_Program.IdFile.
        /// </summary>
        public decimal FileID { get; set; }
        public string FileType { get; set; }
        public Nullable<byte> FileStatus { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// Every date is nullable, so a record can exist before it has been sent, replied to or
        /// modified.
        /// </summary>
        public Nullable<System.DateTime> FileCreatedDate { get; set; }
        public Nullable<System.DateTime> FileSentDate { get; set; }
        public Nullable<System.DateTime> FileReplyDate { get; set; }
        public Nullable<System.DateTime> FileModifiedDate { get; set; }
        public string FileMemo { get; set; }
        public Nullable<double> ClientID { get; set; }
        public string CaseID { get; set; }
        public string SvnPath { get; set; }
        public string InTabLoaded { get; set; }
        public Nullable<double> BookID { get; set; }
        public string UploadedBy { get; set; }

        public virtual ICollection<EXRC_Program> EXRC_Program { get; set; }
    }
}
