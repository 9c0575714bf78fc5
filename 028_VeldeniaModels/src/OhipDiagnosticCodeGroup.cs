/*
 * Represents a diagnostic-code group and its codes; the group can be deleted only while it holds
 * no codes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Veldenia.Models
{
    public class OhipDiagnosticCodeGroup
    {
        public OhipDiagnosticCodeGroup()
        {
            OhipDiagnosticCodes = new HashSet<OhipDiagnosticCode>();
        }

        /// <summary>
        /// Reflects only what the collection holds in memory, so the codes must be loaded for this
        /// to be meaningful.
        /// </summary>
        [NotMapped]
        public bool CanDelete => OhipDiagnosticCodes.Any() == false;

        public int GroupId { get; set; }
        public bool Enabled { get; set; }
        public string GroupName { get; set; }

        public virtual ICollection<OhipDiagnosticCode> OhipDiagnosticCodes { get; set; }
    }
}
