/*
 * Marks one invoice as approved by an adjuster and fills in the approved amounts on its matching
 * detail record. SetOcf21BApproved loads the general-info row and the detail row by the same
 * invoice id. It copies each billed item into its approved fields and builds per-group approved
 * sums and debits from the detail row. It then writes the totals and cleared reason codes back and
 * saves everything in one call. GetProviders separately joins an item's provider fields into one
 * comma-separated string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Base.Models;
using Veldenia.Models;


namespace Hcai.DbWork
{

	public partial class HcaiDbWork : IDisposable
	{

		// ReSharper disable once CyclomaticComplexity
		private bool SetOcf21BApproved(long docId, string hcaiNumber, DateTime adjReplyDate)
		{
			// Both rows are looked up by the same invoice id; if either is missing, nothing is
			// changed or saved and the method returns false.
			var doc = DbContext.InvoceGeneralInfoes.FirstOrDefault(d => d.InvoiceID == docId);
			var oCF21BDetail = DbContext.MVAInvoices.FirstOrDefault(d => d.InvoiceID == docId);

			if (doc == null || oCF21BDetail == null)
			{
				return false;
			}

			doc.InvoiceReplyDate = adjReplyDate;
			doc.RepliedAs = "Approved";
			doc.InvoiceStatus = 1;
			// The reply date keeps its time, but the sent date gets only the date part, and only
			// when no sent date exists, so an earlier sent date is kept.
			if (doc.InvoiceSentDate == null)
			{
				doc.InvoiceSentDate = adjReplyDate.Date;
			}

			oCF21BDetail.HCAIDocumentNumber = hcaiNumber;


			var subtotalGs = 0D;

			// Each item's approved values are copied unchanged from the billed ones, with reason
			// fields cleared; subtotalGs counts a null amount as 0, so amounts of 40, null and 60
			// give 100.
			foreach (var itemDetail in doc.InvoiceItemDetails)
			{
				itemDetail.aItemRate = itemDetail.ItemRate;
				itemDetail.aItemQty = itemDetail.ItemQty;
				itemDetail.aItemAmount = itemDetail.ItemAmount;
				itemDetail.aGST = itemDetail.GST;
				itemDetail.aPST = itemDetail.PST;
				itemDetail.aAdjusterReasonCode = string.Empty;
				itemDetail.aAdjusterReasonCodeDesc = string.Empty;
				itemDetail.aAdjusterReasonOtherCodeDesc = string.Empty;
				subtotalGs += itemDetail.ItemAmount.GetValueOrDefault();
			}

			var amountMohApproved = 0.0;
			var amountCaa1Approved = 0.0;
			var amountCaa2Approved = 0.0;

			var debitMoh = 0.0;
			var debitCaa1 = 0.0;
			var debitCaa2 = 0.0;
			var lastSubTotal = 0.0;

			// Only a stored value of exactly 1 counts as refused, and only then are the quoted
			// group amounts summed; otherwise the approved sums stay 0 and only debits are
			// gathered.
			var isAmountRefused = oCF21BDetail.IsAmountRefused == 1;

			// When qEHC is not 1, all six sums stay 0, and every group total below comes out as 0.
			if (oCF21BDetail.qEHC == 1)
			{
				double? add;

				// The MOH group is read only when qOHIP is 1 as well; the two EHC groups need only
				// qEHC.
				if (oCF21BDetail.qOHIP == 1)
				{
					//If refused, it means all the quote amount is approved.
					if (isAmountRefused)
					{
						if (oCF21BDetail.OHIPChiro != null) amountMohApproved += oCF21BDetail.OHIPChiro.Value;
						if (oCF21BDetail.OHIPPhysio != null) amountMohApproved += oCF21BDetail.OHIPPhysio.Value;
						if (oCF21BDetail.OHIPMassage != null) amountMohApproved += oCF21BDetail.OHIPMassage.Value;
						if (oCF21BDetail.OHIPX != null) amountMohApproved += oCF21BDetail.OHIPX.Value;

					}

					add = oCF21BDetail.OHIPChiro_Debit;
					// A null debit compares false here, so it is skipped, and so is any negative
					// debit; debits of 5, null, -2 and 3 add up to 8.
					if (add >= 0) debitMoh += add.Value;

					add = oCF21BDetail.OHIPPhysio_Debit;
					if (add >= 0) debitMoh += add.Value;

					add = oCF21BDetail.OHIPMassage_Debit;
					if (add >= 0) debitMoh += add.Value;

					add = oCF21BDetail.OHIPX_Debit;
					if (add >= 0) debitMoh += add.Value;
				}


				//If refused, it means all the quote amount is approved.
				if (isAmountRefused)
				{
					if (oCF21BDetail.EHC1Chiro != null) amountCaa1Approved += oCF21BDetail.EHC1Chiro.Value;
					if (oCF21BDetail.EHC1Physio != null) amountCaa1Approved += oCF21BDetail.EHC1Physio.Value;
					if (oCF21BDetail.EHC1Massage != null) amountCaa1Approved += oCF21BDetail.EHC1Massage.Value;
					if (oCF21BDetail.EHC1X != null) amountCaa1Approved += oCF21BDetail.EHC1X.Value;
				}


				add = oCF21BDetail.EHC1Chiro_Debit;
				if (add >= 0) debitCaa1 += add.Value;

				add = oCF21BDetail.EHC1Physio_Debit;
				if (add >= 0) debitCaa1 += add.Value;

				add = oCF21BDetail.EHC1Massage_Debit;
				if (add >= 0) debitCaa1 += add.Value;

				add = oCF21BDetail.EHC1X_Debit;
				if (add >= 0) debitCaa1 += add.Value;


				//If refused, it means all the quote amount is approved.
				if (isAmountRefused)
				{
					if (oCF21BDetail.EHC2Chiro != null) amountCaa2Approved += oCF21BDetail.EHC2Chiro.Value;
					if (oCF21BDetail.EHC2Physio != null) amountCaa2Approved += oCF21BDetail.EHC2Physio.Value;
					if (oCF21BDetail.EHC2Massage != null) amountCaa2Approved += oCF21BDetail.EHC2Massage.Value;
					if (oCF21BDetail.EHC2X != null) amountCaa2Approved += oCF21BDetail.EHC2X.Value;
				}


				add = oCF21BDetail.EHC2Chiro_Debit;
				if (add >= 0) debitCaa2 += add.Value;

				add = oCF21BDetail.EHC2Physio_Debit;
				if (add >= 0) debitCaa2 += add.Value;

				add = oCF21BDetail.EHC2Massage_Debit;
				if (add >= 0) debitCaa2 += add.Value;

				add = oCF21BDetail.EHC2X_Debit;
				if (add >= 0) debitCaa2 += add.Value;

			}

			// Each group's net is its approved sum minus its debits, rounded to 2 places; approved
			// 120 with debits 20 gives 100.
			var mohTotalApprovedWithoutDebit = (amountMohApproved - debitMoh).RoundTo(2);
			var caa1TotalApprovedWithoutDebit = (amountCaa1Approved - debitCaa1).RoundTo(2);
			var caa2TotalApprovedWithoutDebit = (amountCaa2Approved - debitCaa2).RoundTo(2);


			var taxes = ((doc.InvoiceGST ?? 0) + (doc.InvoicePST ?? 0)).RoundTo(2);
			lastSubTotal = doc.Interest ?? 0;

			// Taking interest and both taxes off the invoice total leaves the pre-tax subtotal
			// used below.
			var checkSubtotalItemQty = (doc.InvoiceTotal ?? 0) - lastSubTotal;
			var checkSubtotalItemQty2 = checkSubtotalItemQty - ((doc.InvoiceGST ?? 0) + (doc.InvoicePST ?? 0));

			var lastSubTotal3 = (checkSubtotalItemQty2).RoundTo(2);


			var approvedAmount = (mohTotalApprovedWithoutDebit + caa1TotalApprovedWithoutDebit + caa2TotalApprovedWithoutDebit).RoundTo(2);
			// This adds back the taxes and interest taken off above, so the result is about the
			// invoice total plus the net group amounts; total 500, interest 10, GST 30, PST 0 give
			// 460 + 30 + 10 = 500, plus approvedAmount.
			var autoInsurerTotalApproved = (lastSubTotal3 + taxes + lastSubTotal + approvedAmount).RoundTo(2);

			// The line-cost fields store the gross approved sums and the _Debit fields store the
			// debits, while the InsurerTotal fields below hold the nets.
			oCF21BDetail.MOHTotalApprovedLineCost = amountMohApproved;
			oCF21BDetail.MOHTotalApprovedReasonCode = string.Empty;
			oCF21BDetail.MOHTotalApprovedReasonCodeDesc = string.Empty;
			oCF21BDetail.MOHTotalApprovedReasonCodeDescOther = string.Empty;

			oCF21BDetail.EHC1TotalApprovedLineCost = amountCaa1Approved;
			oCF21BDetail.EHC1TotalApprovedReasonCode = string.Empty;
			oCF21BDetail.EHC1TotalApprovedReasonCodeDesc = string.Empty;
			oCF21BDetail.EHC1TotalApprovedReasonCodeDescOther = string.Empty;

			oCF21BDetail.EHC2TotalApprovedLineCost = amountCaa2Approved;
			oCF21BDetail.EHC2TotalApprovedReasonCode = string.Empty;
			oCF21BDetail.EHC2TotalApprovedReasonCodeDesc = string.Empty;
			oCF21BDetail.EHC2TotalApprovedReasonCodeDescOther = string.Empty;

			oCF21BDetail.MOHTotalApprovedLineCost_Debit = debitMoh;
			oCF21BDetail.MOHTotalApprovedReasonCode_Debit = string.Empty;
			oCF21BDetail.MOHTotalApprovedReasonCodeDesc_Debit = string.Empty;
			oCF21BDetail.MOHTotalApprovedReasonCodeDescOther_Debit = string.Empty;

			oCF21BDetail.EHC1TotalApprovedLineCost_Debit = debitCaa1;
			oCF21BDetail.EHC1TotalApprovedReasonCode_Debit = string.Empty;
			oCF21BDetail.EHC1TotalApprovedReasonCodeDesc_Debit = string.Empty;
			oCF21BDetail.EHC1TotalApprovedReasonCodeDescOther_Debit = string.Empty;

			oCF21BDetail.EHC2TotalApprovedLineCost_Debit = debitCaa2;
			oCF21BDetail.EHC2TotalApprovedReasonCode_Debit = string.Empty;
			oCF21BDetail.EHC2TotalApprovedReasonCodeDesc_Debit = string.Empty;
			oCF21BDetail.EHC2TotalApprovedReasonCodeDescOther_Debit = string.Empty;

			oCF21BDetail.InsurerTotalMOHApproved = mohTotalApprovedWithoutDebit;
			// The two EHC groups are stored as one combined net, rounded again after adding.
			oCF21BDetail.InsurerTotalEHC12Approved = (caa1TotalApprovedWithoutDebit + caa2TotalApprovedWithoutDebit).RoundTo(2);
			oCF21BDetail.AutoInsurerTotalApproved = autoInsurerTotalApproved;

			oCF21BDetail.GSTApprovedLineCost = doc.InvoiceGST ?? 0;
			oCF21BDetail.GSTApprovedReasonCode = string.Empty;
			oCF21BDetail.GSTApprovedReasonCodeDesc = string.Empty;
			oCF21BDetail.GSTApprovedReasonCodeDescOther = string.Empty;

			oCF21BDetail.PSTApprovedLineCost = doc.InvoicePST ?? 0;
			oCF21BDetail.PSTApprovedReasonCode = string.Empty;
			oCF21BDetail.PSTApprovedReasonCodeDesc = string.Empty;
			oCF21BDetail.PSTApprovedReasonCodeDescOther = string.Empty;

			// This is the sum of item amounts from the loop, not the subtotal derived from the
			// invoice total.
			oCF21BDetail.SubtotalGSApproved = subtotalGs;
			oCF21BDetail.TotalInteresedApproved = lastSubTotal;

			oCF21BDetail.SubTotalOtherGS = 0;

			oCF21BDetail.AReimbursable_AdjusterResponseExplanation = string.Empty;
			oCF21BDetail.AOtherInsuranceAmounts_AdjusterResponseExplanation = string.Empty;
			oCF21BDetail.AClaimFormReceived = string.Empty;
			oCF21BDetail.AClaimFormReceivedDate = string.Empty;
			// The approver name joins first and last name with one space; a null part is
			// concatenated as an empty string.
			oCF21BDetail.ApprovedByOnPDF = oCF21BDetail.IIAdjFirstName + " " + oCF21BDetail.IIAdjLastName;

			// The invoice's approved amount is kept equal to the auto-insurer total written to the
			// detail row.
			doc.ApprovedAmt = autoInsurerTotalApproved;

			// This single save writes the invoice, its items and the detail row together, because
			// nothing above is persisted on its own.
			DbContext.SaveChanges();

			return true;
		}


		/// <summary>
		/// Lists the primary provider first and then each non-empty ItemPR1, ItemPR2 and ItemPR3
		/// not already listed; primary 2 with PR1 "A", PR2 "B" and PR3 "A" gives "B,A".
		/// </summary>
		private static string GetProviders(InvoiceItemDetail itemDetail)
		{
			string providers;

			if (itemDetail.WhichItemPRPrimary.HasValue)
			{
				var providerList = new List<string>();

				// A value outside 1 to 3 adds no primary, so only the non-empty fields follow, in
				// order 1, 2, 3; the primary itself is added without an empty check.
				switch (itemDetail.WhichItemPRPrimary.Value)
				{
					case 1:
						providerList.Add(itemDetail.ItemPR1);
						break;

					case 2:
						providerList.Add(itemDetail.ItemPR2);
						break;

					case 3:
						providerList.Add(itemDetail.ItemPR3);
						break;
				}

				if (!string.IsNullOrEmpty(itemDetail.ItemPR1) && !providerList.Contains(itemDetail.ItemPR1))
				{
					providerList.Add(itemDetail.ItemPR1);
				}

				if (!string.IsNullOrEmpty(itemDetail.ItemPR2) && !providerList.Contains(itemDetail.ItemPR2))
				{
					providerList.Add(itemDetail.ItemPR2);
				}

				if (!string.IsNullOrEmpty(itemDetail.ItemPR3) && !providerList.Contains(itemDetail.ItemPR3))
				{
					providerList.Add(itemDetail.ItemPR3);
				}

				// The list is empty when no primary was added and all three providers are empty,
				// and then the providers are an empty string.
				providers = providerList.Count == 0 ? string.Empty : providerList.Aggregate((x, y) => x + "," + y);
			}
			else
			{
				// Without a primary index, the single ItemPR field is returned as stored, which
				// may be null.
				providers = itemDetail.ItemPR; //This is here for some strange legacy behaviour
			}


			return providers;
		}
	}
}
