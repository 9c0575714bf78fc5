/*
 * One Form 1 item the insurer did not approve, listed in ArOCF9.Form1_NotApprovedItems, with its
 * assessed and approved values kept as text.
 */
using System;

namespace Pelterel.HcaiPms.Client.Models.AR
{
	[Serializable]
    public class ArOCF9Form1NotApprovedItem
	{
		public int Id { get; set; }
		public string Level { get; set; }
		public string Category { get; set; }
		public string Details { get; set; }
		public string AssessedValues { get; set; }
		public string ApprovedValues { get; set; }
		public string AdjusterResponse { get; set; }
	}
}
