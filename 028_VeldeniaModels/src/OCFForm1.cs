/*
 * Maps a form row that declares only the double ReportID.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class OCFForm1
    {
        public double ReportID { get; set; }
    }
}
