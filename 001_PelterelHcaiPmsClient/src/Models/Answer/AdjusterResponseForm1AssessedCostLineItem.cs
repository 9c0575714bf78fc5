/*
 * Assessed attendant care cost for one ACS item, listed on ArForm1, with weekly and monthly hours,
 * hourly rate and benefit as decimals that default to 0.
 */
using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.Document;
using System;

namespace Pelterel.HcaiPms.Client.Models.Answer
{
	[Serializable]
	public class AdjusterResponseForm1AssessedCostLineItem
	{
		public string Costs_Assessed_Part_ACSItemID { get; set; }
		public decimal Costs_Assessed_Part_WeeklyHours { get; set; }
		public decimal Costs_Assessed_Part_MonthlyHours { get; set; }
		public decimal Costs_Assessed_Part_HourlyRate { get; set; }
		public decimal Costs_Assessed_Part_Benefit { get; set; }
	}
}
