/*
 * Static helpers that re-read eClaim invoice, predetermination and batch records from a new
 * UniversalCPRContext, so callers act on the stored state rather than on a possibly stale
 * selection. EditMemo builds on GetDocumentCurrentStatus and holds a document lock while the memo
 * dialog is open.
 */
using Client.Base.Models;
using eClaim.Models;
using Client.Base.ViewModels.AbstractLayer;
using eClaim.Dialogs;
using eClaim.Resources;
using eClaim.ViewModels.AbstractLayer;
using UniversalCommunications.Locking;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Veldenia.Models;

namespace eClaim.ViewModels.EClaimInvoices
{
    public class ECalimCommonMethods
    {
        /// <summary>
        /// Returns the stored header with the same Id, or null when the selection is null or the
        /// row no longer exists.
        /// </summary>
        public static eClaimInvoiceAndPredeterminationHeader GetDocumentCurrentStatus(eClaimInvoiceAndPredeterminationHeader selectedItem)
        {
            using var db = new UniversalCPRContext();
            return selectedItem == null ? null : (db.eClaimInvoiceAndPredeterminationHeaders.FirstOrDefault(item => item.Id == selectedItem.Id));
        }
        
        /// <summary>
        /// Matches on BatchN and copies the batch number, date and insurer into a new BatchInfo;
        /// returns null for a null selection or an unknown batch.
        /// </summary>
        public static BatchInfo GetDocumentCurrentStatus(BatchInfo selectedBatch)
        {
            if (selectedBatch == null)
                return null;
            using var db = new UniversalCPRContext();
            var eBatch = (db.EClaimsBatches.FirstOrDefault(item => item.BatchN == selectedBatch.BatchN));
           return eBatch != null ? new BatchInfo()
            {
                BatchN = eBatch.BatchN, Creaded = eBatch.BatchDate, Insurer = eBatch.InsuranceCompany
            } : null;
        }
        
        public static IEnumerable<eClaimInvoiceAndPredeterminationHeader> InvoicesToDelete(decimal? batchN)
        {
            using var db = new UniversalCPRContext();
            // ToList runs the query while the context is still open, since it is disposed when the
            // method returns.
            return db.eClaimInvoiceAndPredeterminationHeaders.Where(item => item.BatchNo == batchN)
                .ToList();
          
        }

        public static bool IsAnyClaimsInBatch(decimal? batchN)
        {
            // A null or zero batch number counts as having no claims, and the database is not
            // queried.
            if (batchN is null or 0)
                return false;
            using var db = new UniversalCPRContext();
            return db.eClaimInvoiceAndPredeterminationHeaders.Any(item => item.BatchNo == batchN);
        }


        public static void EditMemo(eClaimInvoiceAndPredeterminationHeader selectedInvoice, Window ownerWindow)
        {
         if(!CommonData.eClaimsUserRole.EditMemo)return;
            var item = GetDocumentCurrentStatus(selectedInvoice);
            if (item == null) return;

            var locker = TableOfContentsViewModel.CreateLocker();
            // The lock key is the request type and document id joined by a space; a non-null
            // result is an error message, shown before returning.
            var lockError = TableOfContentsViewModel.Lock(locker, $"{item.RequestType} {item.DocumentId}", true);
            if(lockError is not null)
            {
                CommonData.ErrorMessage(lockError);
                return;
            }
            var dialog = new EditMemoDialog(item) { Owner = ownerWindow };
            dialog.ShowDialog();
            // ShowDialog blocks until the dialog closes, so the lock covers the whole edit.
            locker.Unlock();
        }
        
        
        public static bool IsItemNull(eClaimInvoiceAndPredeterminationHeader selectedItem)
        {
            using var db = new UniversalCPRContext();
            // True when nothing is selected or the selected row has since been removed.
            return selectedItem == null || db.eClaimInvoiceAndPredeterminationHeaders.FirstOrDefault(item => item.Id == selectedItem.Id) == null;
        }
    }
}
