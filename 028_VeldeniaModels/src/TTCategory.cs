/*
 * Maps a category: an integer CategoryID and its CategoryName text.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class TTCategory
    {
        public int CategoryID { get; set; }
        public string CategoryName { get; set; }
    }
}
