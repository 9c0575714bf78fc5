/*
 * Holds an integer ID and a nullable HcaiLastActivityCheckDate.
 */
using System;

namespace Veldenia.Models
{
    public class DbConfig
    {
        public int ID { get; set; }
        public Nullable<System.DateTime> HcaiLastActivityCheckDate { get; set; }
    }
}
