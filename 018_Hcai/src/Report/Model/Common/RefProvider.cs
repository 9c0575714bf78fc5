/*
 * Plain data holder pairing a Letter with a FullName.
 */
using System;

using Hcai.Report.Model.Lists;


namespace Hcai.Report.Model.Common
{
    public class RefProvider
    {
        public String Letter { get; set; }
        public String FullName { get; set; }
    }
}
