/*
 * Titled collection of ReportDoc rows with overall proposed and approved totals; Items starts
 * null.
 */
using System;
using System.Collections.Generic;


namespace Hcai.Report.Model.Lists
{
    public class ReportList
    {
        public String Title { get; set; }
        public List<ReportDoc> Items { get; set; }

        // Totals
        public double TotalProposed { get; set; }
        public double TotalApproved { get; set; }
    }
}
