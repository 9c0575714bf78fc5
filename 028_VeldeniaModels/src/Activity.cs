/*
 * Data row for an activity, holding string and nullable numeric columns, a TimeSpan view of the
 * duration text, and a collection of online tags. Its read-only IActivityOrProduct members forward
 * to the matching columns. The NotMapped members are computed and not stored.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class Activity : IActivityOrProduct
    {
        public Activity()
        {
            // Starts the tag collection empty, so a new Activity can take tags without a null
            // check.
            this.ActivityOnlineTags = new HashSet<ActivityOnlineTag>();
        }

        /// <summary>
        /// activity_id is the string key that ItemId exposes and that tags refer to; it is separate
        /// from the int Id.
        /// </summary>
        public string activity_id { get; set; }
        public int Id { get; set; }
        public string activity_name { get; set; }
        public string activity_duration { get; set; }
        public string activity_type { get; set; }
        public string color { get; set; }
        public int? active_activity { get; set; }
        public int? equipment_req { get; set; }
        public int? facility_req { get; set; }
        public int? provider_req { get; set; }
        public double? privateFee { get; set; }
        public double? ehcFee { get; set; }
        public double? mvaFee { get; set; }
        public int? AllowToBookOnline { get; set; }
        public string OnlineDisplayName { get; set; }
        public bool HideFee { get; set; }
        public bool HideDuration { get; set; }
        public string ehcMeasure { get; set; }
        public double? ehcUnits { get; set; }
        public string ehcServiceCode { get; set; }
        public string ehcTaxID { get; set; }

        /// <summary>
        /// activity_duration read as a TimeSpan ("00:45"); zero when it is empty.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public TimeSpan Duration => string.IsNullOrEmpty(activity_duration) ? TimeSpan.Zero : TimeSpan.Parse(activity_duration);

        // IActivityOrProduct: an activity is listed by its id and name, with its ehc columns.
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public string ItemId => activity_id;
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public string Description => activity_name;
        /// <summary>
        /// The same constant for every activity; the other members here pass columns through
        /// unchanged.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public string Category => "Activity";
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public string Type => activity_type;
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public string UnitOfMeasure => ehcMeasure;
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public double? Unit => ehcUnits;
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public string ServiceCode => ehcServiceCode;
        /// <summary>
        /// EhcFee differs from the ehcFee column only in case and returns it as is.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public double? EhcFee => ehcFee;

        /// <summary>
        /// Tags point back here through ActivityOnlineTag.Activity and activity_id; the property is
        /// virtual so an Entity Framework proxy can override it.
        /// </summary>
        public virtual ICollection<ActivityOnlineTag> ActivityOnlineTags { get; set; }
    }
}
