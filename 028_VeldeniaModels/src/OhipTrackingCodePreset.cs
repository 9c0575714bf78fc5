/*
 * Names a tracking code preset and the service codes that use it, and derives a display list and a
 * delete flag from its two collections.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class OhipTrackingCodePreset : AbstractEntity
    {
        /// <summary>
        /// Presets
        /// </summary>
        public OhipTrackingCodePreset()
        {
            OhipServiceCodes = new HashSet<OhipServiceCode>();
            OhipTrackingCodePresetsItems = new HashSet<OhipTrackingCodePresetsItem>();
        }

        public int Id { get; set; }
        public string Description { get; set; }

        public virtual ICollection<OhipServiceCode> OhipServiceCodes { get; set; }
        public virtual ICollection<OhipTrackingCodePresetsItem> OhipTrackingCodePresetsItems { get; set; }


        /// <summary>
        /// Joins item codes with ", ". A null item, or an item without a service code, leaves an
        /// empty slot, as in "A, , B", and no items gives "".
        /// </summary>
        [NotMapped]
        public string ServiceCodeList => string.Join(", ", OhipTrackingCodePresetsItems.Select(item => item?.OhipServiceCode?.Code));

        /// <summary>
        /// Looks only at OhipServiceCodes, so preset items alone do not block deletion.
        /// </summary>
        [NotMapped]
        public bool CanDelete => !OhipServiceCodes.Any();
    }
}
