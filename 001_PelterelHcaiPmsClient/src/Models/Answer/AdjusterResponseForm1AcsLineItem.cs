/*
 * One attendant care line item in a Form 1 response, pairing the approved cost part (hours, rate,
 * benefit and reason) with the item's approved minutes, frequency, decline flag and PMS key.
 */
using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.Document;
using System;

namespace Pelterel.HcaiPms.Client.Models.Answer
{
	[Serializable]
	public class AdjusterResponseForm1AcsLineItem
	{
		/// <summary>
		/// Every field, including hours, rates, minutes and the declined flag, is a string with no
		/// default, so an unset field is null. The approved-cost counterpart uses decimals and "0"
		/// defaults instead.
		/// </summary>
		public string Costs_Approved_Part_Benefit { get; set; }
		public string Costs_Approved_Part_HourlyRate { get; set; }
		public string Costs_Approved_Part_MonthlyHours { get; set; }
		public string Costs_Approved_Part_WeeklyHours { get; set; }
		public string Costs_Approved_Part_ACSItemID { get; set; }
		public string Costs_Approved_Part_ReasonCode { get; set; }
		public string Costs_Approved_Part_ReasonDescription { get; set; }
		public string AttendantCareServices_Item_PMSLineItemKey { get; set; }
		public string AttendantCareServices_Item_ACSItemID { get; set; }
		public string AttendantCareServices_Item_Approved_IsItemDeclined { get; set; }
		public string AttendantCareServices_Item_Approved_ReasonDescription { get; set; }
		public string AttendantCareServices_Item_Approved_TotalMinutes { get; set; }
		public string AttendantCareServices_Item_Approved_TimesPerWeek { get; set; }
		public string AttendantCareServices_Item_Approved_Minutes { get; set; }
		public string AttendantCareServices_Item_Description { get; set; }
		public string AttendantCareServices_Item_Approved_ReasonCode { get; set; }
	}
}
