using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class eGeneralLog
    {
        public int Id { get; set; }
        public string Module { get; set; }
    }
}
