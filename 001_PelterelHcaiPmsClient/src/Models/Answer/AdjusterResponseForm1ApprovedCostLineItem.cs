/*
 * Approved cost for one attendant care item in a Form 1 response, listed on ArForm1, combining the
 * item's identifiers with the insurer's approved hours, rate, benefit and reasons.
 */
using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.Document;
using System;

namespace Pelterel.HcaiPms.Client.Models.Answer
{
	[Serializable]
	public class AdjusterResponseForm1ApprovedCostLineItem
	{
		public string AttendantCareServices_Item_ACSItemID { get; set; }
		public string AttendantCareServices_Item_PMSLineItemKey { get; set; }
		public string AttendantCareServices_Item_Description { get; set; }
		public string Costs_Approved_Part_ACSItemID { get; set; }
		/// <summary>
		/// Hours, benefit and hourly rate are decimals, so they default to 0 when unset.
		/// </summary>
		public decimal Costs_Approved_Part_MonthlyHours { get; set; }
		public decimal Costs_Approved_Part_WeeklyHours { get; set; }

		public decimal Costs_Approved_Part_Benefit { get; set; }
		public decimal Costs_Approved_Part_HourlyRate { get; set; }
		public string Costs_Approved_Part_ReasonCode { get; set; }
		public string Costs_Approved_Part_ReasonDescription { get; set; }
		public string AttendantCareServices_Item_Approved_IsItemDeclined { get; set; }
		public string AttendantCareServices_Item_Approved_ReasonCode { get; set; }
		public string AttendantCareServices_Item_Approved_ReasonDescription { get; set; }
		/// <summary>
		/// These three minute fields start as "0" rather than null, so an item whose minutes were
		/// never set still reports zero as text.
		/// </summary>
		public string AttendantCareServices_Item_Approved_TotalMinutes { get; set; } = "0";
		public string AttendantCareServices_Item_Approved_TimesPerWeek { get; set; } = "0";
		public string AttendantCareServices_Item_Approved_Minutes { get; set; } = "0";
	}
}
