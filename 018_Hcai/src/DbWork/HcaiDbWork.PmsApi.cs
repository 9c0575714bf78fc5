/*
 * Updates and reads OCF documents through the shared DbContext. SetOcf18Approved marks a stored
 * OCF18 plan as fully approved. It copies each proposed line and total into the approved fields,
 * clears the reason codes, stamps reply, sent and due dates on the paperwork, and saves.
 * ReadDocOcf21B builds a ReportOcf21b from an HCAI line item. It loads the matching invoice, reads
 * the linked plan's latest status, collects referenced providers through GetProviderByLetterOcf21,
 * turns invoice item rows into service lines and derives proposed and approved totals. Approved
 * figures are filled only when the item's status is Approved or Partly.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using Pelterel.HcaiPms.Client.Enums;
using Hcai.Models;
using Hcai.Report.Model.Common;
using Hcai.Report.Model.Ocf21b;
using Veldenia.Models;

#endregion

namespace Hcai.DbWork
{
  public partial class HcaiDbWork: IDisposable
  {
    

    #region func

    #region SetOcf18Approved

    /// <summary>
    /// Returns false without changing anything when the OCF18 row or its PaperWork is missing.
    /// Otherwise it writes every approval field and saves through DbContext.SaveChanges before
    /// returning true.
    /// </summary>
    private bool SetOcf18Approved( long docId, string hcaiNumber, DateTime adjReplyDate )
    {
      var ocf18 = DbContext.OCF18.FirstOrDefault( d => d.ReportID == docId );
      var paperWork = ocf18?.PaperWork;
      if ( ocf18 == null || paperWork == null )
        return false;

      // Only the date part of the reply is stored here. The approved amount is the plan's full
      // Total, so the plan is recorded as approved without reduction.
      paperWork.ReplyDate = adjReplyDate.Date;
      paperWork.ReportStatus = 2;
      paperWork.RepliedAs = "Approved";
      paperWork.ApprovedAmount = ocf18.Total;
      paperWork.HCAIDocumentNumber = hcaiNumber;

      // Sent and due dates are filled only when the paperwork has no sent date yet, so an existing
      // sent date and its due date are kept.
      if( !paperWork.SentDate.HasValue )
      {
        // The reply time is formatted as a 12-hour string, so 14:05:09 becomes "02:05:09 PM". The
        // same string goes to GetOcfDueDate and is parsed back below. DateTime.Parse of a
        // time-only string gives that time on the current date, not on the reply date.
        string time = adjReplyDate.ToString( "hh:mm:ss tt" );
        var dueDate = GetOcfDueDate( DocumentType.OCF18, adjReplyDate, time );


        paperWork.DueDate = dueDate.Date;
        paperWork.DueTime = DateTime.Parse( time );
        paperWork.SentDate = adjReplyDate.Date;
      }


      // Each goods and services line gets approved values equal to its proposed ones. Its adjuster
      // reason fields are emptied because nothing on the line was cut.
      foreach( var gs in ocf18.OCFGoodsAndServices )
      {
        gs.aItemRate = gs.ItemRate;
        gs.aItemQty = gs.ItemQty;
        gs.aItemAmount = gs.ItemAmount;
        gs.aGST = gs.GST;
        gs.aPST = gs.PST;

        gs.aAdjusterReasonCode = String.Empty;
        gs.aAdjusterReasonCodeDesc = String.Empty;
        gs.aAdjusterReasonOtherCodeDesc = String.Empty;
      }
     
      // ATotalCount is the sum of line quantities with null counted as 0, so quantities 3, null
      // and 2 give 5. With no lines it stays null rather than 0.
      var ocfGsTotal = ocf18.OCFGoodsAndServices.Any() 
        ? ocf18.OCFGoodsAndServices.Sum( gs => gs.ItemQty ?? 0 )
        : (int?)null;

      // The plan-level approved totals mirror the proposed totals one for one.
      ocf18.ASubtotal = ocf18.Subtotal;
      ocf18.AOHIPTotal = ocf18.OHIPTotal;
      ocf18.AEHC12Total = ocf18.EHC12Total;
      ocf18.AGST = ocf18.GST;
      ocf18.APST = ocf18.PST;
      ocf18.ATotal = ocf18.Total;

      ocf18.ATotalCount = ocfGsTotal;


      // The approved-reason code, description and other-description for the MOH, EHC12, GST and
      // PST totals are blanked to match the full approval.
      ocf18.MOHTotalApprovedReasonCode = String.Empty;
      ocf18.MOHTotalApprovedReasonCodeDesc = String.Empty;
      ocf18.MOHTotalApprovedReasonCodeDescOther = String.Empty;

      ocf18.AEHC12TotalApprovedReasonCode = String.Empty;
      ocf18.AEHC12TotalApprovedReasonCodeDesc = String.Empty;
      ocf18.AEHC12TotalApprovedReasonCodeDescOther = String.Empty;

      ocf18.AGSTApprovedReasonCode = String.Empty;
      ocf18.AGSTApprovedReasonCodeDesc = String.Empty;
      ocf18.AGSTApprovedReasonCodeDescOther = String.Empty;

      ocf18.APSTApprovedReasonCode = String.Empty;
      ocf18.APSTApprovedReasonCodeDesc = String.Empty;
      ocf18.APSTApprovedReasonCodeDescOther = String.Empty;

      // The signing date is today's local date, not adjReplyDate. The signing adjuster name and
      // the PDF name come from the MVAA first and last names.
      ocf18.SigningAdjuster_Date = DateTime.Now.Date;
      ocf18.SigningAdjuster_FirstName = ocf18.MVAAFirstName;
      ocf18.SigningAdjuster_LastName = ocf18.MVAALastName;
      ocf18.aAdjusterResponseExplanation = String.Empty;
      ocf18.NameOfAdjusterOnPDF = ocf18.MVAAFirstName + " " + ocf18.MVAALastName;

      DbContext.SaveChanges();


      return true;
    }

    #endregion

    #region GetProviderByLetterOcf21

    /// <summary>
    /// Picks slot "A" to "F" of the invoice's provider fields; a null type becomes empty. Any other
    /// letter leaves all three blank. In that case, and whenever the name is empty, the result has
    /// only Letter set and FullName stays null.
    /// </summary>
    private RefProvider GetProviderByLetterOcf21( Veldenia.Models.MVAInvoice ocf, string letter )
    {
      string name = string.Empty;
      string kind = string.Empty;
      string number = string.Empty;

      switch( letter )
      {
        case "A":
          name = ocf.AProviderName;
          kind = ocf.AType ?? string.Empty;
          number = ocf.ANumber;
          break;
        case "B":
          name = ocf.BProviderName;
          kind = ocf.BType ?? string.Empty;
          number = ocf.BNumber;
          break;
        case "C":
          name = ocf.CProviderName;
          kind = ocf.CType ?? string.Empty;
          number = ocf.CNumber;
          break;
        case "D":
          name = ocf.DProviderName;
          kind = ocf.DType ?? string.Empty;
          number = ocf.DNumber;
          break;
        case "E":
          name = ocf.EProviderName;
          kind = ocf.EType ?? string.Empty;
          number = ocf.ENumber;
          break;
        case "F":
          name = ocf.FProviderName;
          kind = ocf.Ftype ?? string.Empty;
          number = ocf.FNumber;
          break;
      }

      RefProvider result = new RefProvider(){ Letter = letter };
      if( !string.IsNullOrEmpty(name) )
      {
        var collageRegSufix = ProviderCollageRegSuffix(name, kind,number);
        // Commas are removed from the name, the type goes in parentheses and the registration
        // suffix follows. Name "X, Y" with type "PT" gives "X Y (PT)" plus the suffix.
        result.FullName = name.Replace( ",", "" ) + " (" + kind + ")" + collageRegSufix;
      }
      return result;
    }

    #endregion

    #region ReadDocOcf21B

    /// <summary>
    /// Returns null when no invoice matches OCFID or the invoice has no general info. mvaInvoice is
    /// used unguarded after this point.
    /// </summary>
    private ReportOcf21b ReadDocOcf21B( HcaiTableLineItem ocfItem )
    {
      Veldenia.Models.MVAInvoice mvaInvoice = DbContext.MVAInvoices.FirstOrDefault(d => d.InvoiceID == ocfItem.OCFID);
      Veldenia.Models.InvoceGeneralInfo generalInfo = mvaInvoice?.InvoceGeneralInfo;

      if( generalInfo == null )
        return null;

      // isApproved gates every approved field below; for any other status those fields read 0 or
      // an empty string.
      bool isApproved = ocfItem.OCFStatus == ( int )HcaiStatus.Approved || ocfItem.OCFStatus == (int)HcaiStatus.Partly;

      // ClinicName comes from the first Business_Center row, or "Unknown" when there is none.
      // SentDate falls back to DateTime.MinValue. The middle name is inserted only when non-empty.
      // AdditionalComments prefers Comments and falls back to AdditionalComments.
      ReportOcf21b result = new ReportOcf21b()
      {
        DocId = ocfItem.OCFID,
        OcfType = ocfItem.OCFType,
        OcfStatusId = ocfItem.OCFStatus,
        OcfStatus = ( (HcaiStatus)ocfItem.OCFStatus ).ToName(),
        StatusDate = ocfItem.StatusDate,
        SentDate = generalInfo.InvoiceSentDate ?? DateTime.MinValue,
        LockStatus = ocfItem.LockStatus,
        DocumentDate = ocfItem.DocumentDate,
        ClinicName = DbContext.Business_Center.FirstOrDefault()?.BusinessName ?? "Unknown",
        Error = ocfItem.ErrorMsg,
        DaysDelayed = ocfItem.NumberOfDays?.ToString(),
        HcaiDocumentNumber = ocfItem.HCAINumber,
        Category = GetCategory(generalInfo.CategoryID),
        CaseId = ocfItem.CaseID,
        ApplicantName = mvaInvoice.CIFirstName + (!string.IsNullOrEmpty(mvaInvoice.CIMiddleName) ? " " + mvaInvoice.CIMiddleName : String.Empty) + " " + mvaInvoice.CILastName,
        AdjusterName = mvaInvoice.IIAdjFirstName + " " + mvaInvoice.IIAdjLastName,
        InsurerCompany = mvaInvoice.IIName,
        ApplicantClaim = mvaInvoice.CIClaimNo,
        ApplicantPolicy = mvaInvoice.CIPolicyNo,
        DateofLoss = mvaInvoice.CIDOL,
        PlanReference = MakePlanReference( mvaInvoice.PlanType, mvaInvoice.PlanNumber ),
        AdditionalComments = !string.IsNullOrEmpty( mvaInvoice.Comments ) ? mvaInvoice.Comments : mvaInvoice.AdditionalComments,
      };

      // Plan fields are set only when the invoice has a ReportID and a PaperWork row for it
      // exists; otherwise they keep their defaults.
      PaperWork paperWork = mvaInvoice.ReportID != null ? DbContext.PaperWorks.FirstOrDefault( p => p.ReportID == mvaInvoice.ReportID ) : null;
      if( paperWork != null )
      {
          
        Veldenia.Models.HCAIStatusLog planStatus = LastHcaiStatus( ( long )mvaInvoice.ReportID.Value, paperWork.ReportType.FromString() );
        // Without a status log entry the plan status falls back to value 1. PlanIsActual depends
        // on the enum's numeric order: it is true for statuses at or above NewWaitingConfirmation.
        HcaiStatus planOcfStatus = (HcaiStatus)( planStatus == null ? 1 : planStatus.OCFStatus );

        result.PlanOcfStatus = planOcfStatus.ToName();
        result.PlanStatus = (int)planOcfStatus;
        result.PlanIsActual = result.PlanStatus >= (int)HcaiStatus.NewWaitingConfirmation;
        
      }

      // Slots are visited A through F in order, and only providers with a FullName are added. The
      // list therefore keeps letter order and skips empty slots.
      for( char letter = 'A'; letter <= 'F'; letter++ )
      {
        RefProvider refP = GetProviderByLetterOcf21( mvaInvoice, letter.ToString() );
        if ( !string.IsNullOrEmpty( refP?.FullName ) )
        {
          result.RefProviders.Add( refP );
        }
      }

      // Service lines follow item date, then description, not ItemOrder.
      var items = DbContext.InvoiceItemDetails.Where( d => d.InvoiceID == ocfItem.OCFID ).OrderBy( d => d.ItemDate ).ThenBy( d => d.ItemDescription ).ToList();
      foreach( var invoiceItemDetail in items )
      {
        // Units is quantity times base unit with nulls as 0, so 4 × 15 gives 60.
        var unitsValue = (invoiceItemDetail.ItemQty ?? 0) * (invoiceItemDetail.ItemBaseUnit ?? 0);

        // Dots are stripped from the service code. FirstServiceDate uses FirstDateOfService, else
        // ItemDate, else DateTime.MinValue. Approved quantity, rate and amount are 0 and the
        // approved tax is "" unless isApproved.
        var item = new ServiceDescription()
                     {
                       PMSGSKey = invoiceItemDetail.PMSGSKey,
                       ItemOrder = invoiceItemDetail.ItemOrder ?? 0, 
                       Code = invoiceItemDetail.ItemServiceCode.Replace( ".", "" ),
                       Description = invoiceItemDetail.ItemDescription,
                       Pr = invoiceItemDetail.ItemPR,
                       FirstServiceDate = invoiceItemDetail.FirstDateOfService == null ? ( invoiceItemDetail.ItemDate == null ? DateTime.MinValue : ( DateTime )invoiceItemDetail.ItemDate ) : invoiceItemDetail.FirstDateOfService.GetValueOrDefault(),
                       Measure = invoiceItemDetail.ItemMeasure,
                       Units = unitsValue,
                       ProposedQty = invoiceItemDetail.ItemQty ?? 0,
                       ProposedRate = invoiceItemDetail.ItemRate ?? 0,
                       ProposedAmount = invoiceItemDetail.ItemAmount ?? 0,
                       ProposedTax = GetTax( ocfItem.DocumentDate, invoiceItemDetail.GST, invoiceItemDetail.PST ),
                       ApprovedQty = isApproved ? invoiceItemDetail.aItemQty ?? 0 : 0,
                       ApprovedRate = isApproved ? invoiceItemDetail.aItemRate ?? 0 : 0,
                       ApprovedAmount = isApproved ? invoiceItemDetail.aItemAmount ?? 0 : 0,
                       ApprovedTax = isApproved ? GetTax( ocfItem.DocumentDate, invoiceItemDetail.aGST, invoiceItemDetail.aPST ) : "",
                       AdjusterReason = GetAdjusterReason( invoiceItemDetail.aAdjusterReasonCode, invoiceItemDetail.aAdjusterReasonCodeDesc, invoiceItemDetail.aAdjusterReasonOtherCodeDesc ),
                       GST = invoiceItemDetail.GST,
                       PST = invoiceItemDetail.PST,
                     };

        // Remaining quantities start equal to the full proposed and approved quantities.
        item.ProposedRemQty = item.ProposedQty;
        item.ApprovedRemQty = item.ApprovedQty;

        result.ServiceDescriptions.Add( item );
      }

      // The accumulators hold gross amounts and debit amounts for three groups: MOH, first EHC and
      // second EHC.
      double exceptFtotal = 0;
      double f1ExceptFtotal = 0;
      double f2ExceptFtotal = 0;
      double exceptFeadjusted = 0;
      double f1ExceptFeadjusted = 0;
      double f2ExceptFeadjusted = 0;

      // Gross amounts are summed only when IsAmountRefused is 1, but debits are summed whenever
      // the group flag is 1. OHIPChiro 100 with OHIPChiro_Debit 20 gives 80 when refused and −20
      // when not.
      bool isAmountRefused = mvaInvoice.IsAmountRefused == 1;
          
      // qOHIP drives the MOH group alone, while qEHC drives both EHC groups. A flag other than 1
      // leaves that group at 0.
      if (mvaInvoice.qEHC == 1 || mvaInvoice.qOHIP == 1)
      {
        if (mvaInvoice.qOHIP == 1)
        {
          if (isAmountRefused)
          {
            if( mvaInvoice.OHIPChiro != null )
              exceptFtotal = exceptFtotal + mvaInvoice.OHIPChiro.Value;
            if (mvaInvoice.OHIPPhysio != null)
              exceptFtotal = exceptFtotal + mvaInvoice.OHIPPhysio.Value;
            if (mvaInvoice.OHIPMassage != null)
              exceptFtotal = exceptFtotal + mvaInvoice.OHIPMassage.Value;
            if (mvaInvoice.OHIPX != null)
              exceptFtotal = exceptFtotal + mvaInvoice.OHIPX.Value;
          }
          if (mvaInvoice.OHIPChiro_Debit != null)
            exceptFeadjusted = exceptFeadjusted + mvaInvoice.OHIPChiro_Debit.Value;
          if (mvaInvoice.OHIPPhysio_Debit != null)
            exceptFeadjusted = exceptFeadjusted + mvaInvoice.OHIPPhysio_Debit.Value;
          if (mvaInvoice.OHIPMassage_Debit != null)
            exceptFeadjusted = exceptFeadjusted + mvaInvoice.OHIPMassage_Debit.Value;
          if (mvaInvoice.OHIPX_Debit != null)
            exceptFeadjusted = exceptFeadjusted + mvaInvoice.OHIPX_Debit.Value;
        }
        if (mvaInvoice.qEHC == 1)
        {
          if (isAmountRefused)
          {
            if (mvaInvoice.EHC1Chiro != null)
              f1ExceptFtotal = f1ExceptFtotal + mvaInvoice.EHC1Chiro.Value;
            if (mvaInvoice.EHC1Physio != null)
              f1ExceptFtotal = f1ExceptFtotal + mvaInvoice.EHC1Physio.Value;
            if (mvaInvoice.EHC1Massage != null)
              f1ExceptFtotal = f1ExceptFtotal + mvaInvoice.EHC1Massage.Value;
            if (mvaInvoice.EHC1X != null)
              f1ExceptFtotal = f1ExceptFtotal + mvaInvoice.EHC1X.Value;
          }
          if (mvaInvoice.EHC1Chiro_Debit != null)
            f1ExceptFeadjusted = f1ExceptFeadjusted + mvaInvoice.EHC1Chiro_Debit.Value;
          if (mvaInvoice.EHC1Physio_Debit != null)
            f1ExceptFeadjusted = f1ExceptFeadjusted + mvaInvoice.EHC1Physio_Debit.Value;
          if (mvaInvoice.EHC1Massage_Debit != null)
            f1ExceptFeadjusted = f1ExceptFeadjusted + mvaInvoice.EHC1Massage_Debit.Value;
          if (mvaInvoice.EHC1X_Debit != null)
            f1ExceptFeadjusted = f1ExceptFeadjusted + mvaInvoice.EHC1X_Debit.Value;
          if (isAmountRefused)
          {
            if (mvaInvoice.EHC2Chiro != null)
              f2ExceptFtotal = f2ExceptFtotal + mvaInvoice.EHC2Chiro.Value;
            if (mvaInvoice.EHC2Physio != null)
              f2ExceptFtotal = f2ExceptFtotal + mvaInvoice.EHC2Physio.Value;
            if (mvaInvoice.EHC2Massage != null)
              f2ExceptFtotal = f2ExceptFtotal + mvaInvoice.EHC2Massage.Value;
            if (mvaInvoice.EHC2X != null)
              f2ExceptFtotal = f2ExceptFtotal + mvaInvoice.EHC2X.Value;
          }
          if (mvaInvoice.EHC2Chiro_Debit != null)
            f2ExceptFeadjusted = f2ExceptFeadjusted + mvaInvoice.EHC2Chiro_Debit.Value;
          if (mvaInvoice.EHC2Physio_Debit != null)
            f2ExceptFeadjusted = f2ExceptFeadjusted + mvaInvoice.EHC2Physio_Debit.Value;
          if (mvaInvoice.EHC2Massage_Debit != null)
            f2ExceptFeadjusted = f2ExceptFeadjusted + mvaInvoice.EHC2Massage_Debit.Value;
          if (mvaInvoice.EHC2X_Debit != null)
            f2ExceptFeadjusted = f2ExceptFeadjusted + mvaInvoice.EHC2X_Debit.Value;
        }
      }

      // Each group's proposed total is its gross sum minus its debit sum.
      result.TotalProposedMOH = exceptFtotal - exceptFeadjusted;
      result.TotalProposedOther1 = f1ExceptFtotal - f1ExceptFeadjusted;
      result.TotalProposedOther2 = f2ExceptFtotal - f2ExceptFeadjusted;
      // Proposed tax is GST plus PST with nulls as 0, rounded to two places.
      result.TotalProposedTax = ( ( generalInfo.InvoiceGST ?? 0 ) + ( generalInfo.InvoicePST ?? 0 ) ).RoundTo( 2 );
      result.TotalProposedInterest = generalInfo.Interest ?? 0;
      // additionalInfo adds the three group totals into TotalProposed below.
      double additionalInfo = (result.TotalProposedMOH + result.TotalProposedOther1 + result.TotalProposedOther2).RoundTo(2);
      // Each approved group total is the approved line cost minus its debit, rounded. It is 0 when
      // not approved.
      result.TotalApprovedMOH = isApproved ? ( ( mvaInvoice.MOHTotalApprovedLineCost ?? 0 ) - ( mvaInvoice.MOHTotalApprovedLineCost_Debit ?? 0 ) ).RoundTo( 2 ) : 0;
      result.TotalApprovedOther1 = isApproved ? ( ( mvaInvoice.EHC1TotalApprovedLineCost ?? 0 ) - ( mvaInvoice.EHC1TotalApprovedLineCost_Debit ?? 0 ) ).RoundTo( 2 ) : 0;
      result.TotalApprovedOther2 = isApproved ? ( ( mvaInvoice.EHC2TotalApprovedLineCost ?? 0 ) - ( mvaInvoice.EHC2TotalApprovedLineCost_Debit ?? 0 ) ).RoundTo( 2 ) : 0;
      result.TotalApprovedTax = isApproved ? ( ( mvaInvoice.GSTApprovedLineCost ?? 0 ) + ( mvaInvoice.PSTApprovedLineCost ?? 0 ) ).RoundTo( 2 ) : 0;
      result.TotalApprovedInterest = isApproved ? ( mvaInvoice.TotalInteresedApproved ?? 0 ) : 0;
      double additionalApprovedInfo = (result.TotalApprovedMOH + result.TotalApprovedOther1 + result.TotalApprovedOther2).RoundTo(2);
      result.SubtotalProposedQty = result.ServiceDescriptions.Any() ? result.ServiceDescriptions.Sum( s => s.ProposedQty ) : 0;
      // The proposed subtotal is the invoice total less interest and both taxes. A total of 250
      // with interest 5, GST 0 and PST 20 gives 225.
      result.SubtotalProposedAmount = ( ( generalInfo.InvoiceTotal ?? 0 ) - (( generalInfo.Interest ?? 0 ) + ( generalInfo.InvoiceGST ?? 0 ) + ( generalInfo.InvoicePST ?? 0 ))).RoundTo( 2 );
      // Approved subtotals are summed from the service lines built above, so they are 0 when there
      // are no lines or no approval.
      result.SubtotalApprovedQty = isApproved && result.ServiceDescriptions.Any() ? result.ServiceDescriptions.Sum( s => s.ApprovedQty) : 0;
      result.SubtotalApprovedAmount = isApproved && result.ServiceDescriptions.Any() ? result.ServiceDescriptions.Sum(s => s.ApprovedAmount).RoundTo(2) : 0;
      result.MOHTotalApprovedLineCost_Debit = isApproved ? mvaInvoice.MOHTotalApprovedLineCost_Debit : 0;
      result.EHC1TotalApprovedLineCost_Debit = isApproved ? mvaInvoice.EHC1TotalApprovedLineCost_Debit : 0;
      result.EHC2TotalApprovedLineCost_Debit = isApproved ? mvaInvoice.EHC2TotalApprovedLineCost_Debit : 0;
          
      // The proposed total is subtotal plus tax plus interest plus group totals; 225 + 20 + 5 + 80
      // gives 330.
      result.TotalProposed = (result.SubtotalProposedAmount + result.TotalProposedTax + result.TotalProposedInterest + additionalInfo).RoundTo( 2 );
      // The approved total uses the same formula with approved figures and is 0 unless isApproved.
      result.TotalApproved = isApproved ? (result.SubtotalApprovedAmount + result.TotalApprovedTax + result.TotalApprovedInterest + additionalApprovedInfo).RoundTo( 2 ) : 0;

      return result;
    }

    #endregion

    #endregion





  }
}
