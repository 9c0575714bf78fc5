using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class v_MailChimpSyncStatus
    {
        public int Id { get; set; }
    }
}
