/*
 * A program record tied to a client case and, optionally, to an external file, with its name,
 * title, creation and modification dates, and user name.
 */
using System;

namespace Veldenia.Models
{
    public class EXRC_Program
    {
        public string program_id { get; set; }
        public string client_id { get; set; }
        public string program_name { get; set; }
        public string title { get; set; }
        public System.DateTime creation_date { get; set; }
        public Nullable<System.DateTime> last_mod_date { get; set; }
        public Nullable<long> idProgram { get; set; }
        /// <summary>
        /// IdFile is a nullable decimal matching ExternalFile's decimal FileID, so a program can
        /// exist with no file attached.
        /// </summary>
        public Nullable<decimal> IdFile { get; set; }
        public string UserName { get; set; }

        public virtual Client_Case Client_Case { get; set; }
        public virtual ExternalFile ExternalFile { get; set; }
    }
}
