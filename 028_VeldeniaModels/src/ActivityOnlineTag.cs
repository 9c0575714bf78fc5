/*
 * Online tag row linked to one Activity through activity_id and a virtual navigation, with an
 * optional TagNameOrder.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class ActivityOnlineTag
    {
        public int Id { get; set; }
        public string TagName { get; set; }
        public int? TagNameOrder { get; set; }
        public string activity_id { get; set; }
        public virtual Activity Activity { get; set; }
    }
}
