/*
 * Maps a row keyed by BusinessID, the only property declared.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class Business_Center_Arc
    {
        public int BusinessID { get; set; }
    }
}
