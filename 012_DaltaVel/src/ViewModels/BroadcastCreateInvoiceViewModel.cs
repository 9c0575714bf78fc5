using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using BroadcastServiceLib.Model;
using Veldenia.Models;
using DaltaVel.Resources;
using DaltaVel.SpecialStart;
using DaltaVel.Utils;

namespace DaltaVel.ViewModels
{
    /// <summary>
    /// The e-mail window of a special start: a new broadcast (an invoice or report notice made by
    /// StartMethods) with the PDFs of a folder attached and the patient of the invoice as recipient.
    /// The PDFs may be password-protected on sending; the folder is deleted when the window closes.
    /// </summary>
    public class BroadcastCreateInvoiceViewModel : BroadcastCreateEditEmailViewModel
    {
        private readonly string _directoryPath;

        public BroadcastCreateInvoiceViewModel(Window ownerWindow, string directoryPath, EM_Broadcast broadcast)
            : this(ownerWindow, directoryPath, broadcast, PatientOfInvoice(broadcast))
        {
        }

        protected BroadcastCreateInvoiceViewModel(Window ownerWindow, string directoryPath, EM_Broadcast broadcast, double patientId)
            : base(ownerWindow, null, AddPatient(broadcast, patientId))
        {
            _directoryPath = directoryPath;
            foreach (var file in Directory.GetFiles(directoryPath).Where(f => Path.GetExtension(f).ToLower() == ".pdf"))
                Attachments.Add(new FileAttachment(file));
        }

        /// <summary>
        /// The patient of the case of the broadcast's invoice (or of the invoice of its report), 0 if none.
        /// </summary>
        private static double PatientOfInvoice(EM_Broadcast broadcast)
        {
            using (var dbContext = new Client.Base.Models.UniversalCPRContext())
            {
                var invoice = dbContext.InvoceGeneralInfoes.FirstOrDefault(inv => broadcast.InvoiceID > 0 ? inv.InvoiceID == broadcast.InvoiceID : inv.ReportID == broadcast.ReportId);
                var caseId = invoice?.CaseID;
                return dbContext.Client_Case.Where(c => c.CaseID == caseId).Select(c => c.client_id).FirstOrDefault() ?? 0;
            }
        }

        /// <summary>
        /// Makes the patient (when found and with an e-mail address) the broadcast's recipient.
        /// </summary>
        protected static EM_Broadcast AddPatient(EM_Broadcast broadcast, double patientId)
        {
            if (patientId == 0)
                return broadcast;
            using (var dbContext = new Client.Base.Models.UniversalCPRContext())
            {
                var client = dbContext.Clients.FirstOrDefault(c => c.client_id == patientId);
                if (!string.IsNullOrWhiteSpace(client?.Email))
                    broadcast.EM_BroadcastRecipients.Add(new EM_BroadcastRecipients
                    {
                        SendTo = client.Email.Trim(),
                        RecepientName = $"{client.first_name} {client.last_name}".Trim(),
                        PatientID = (long)patientId,
                        Type = "EMAIL"
                    });
            }
            return broadcast;
        }

        protected override void SaveBroadcast(byte status)
        {
            if (status != (byte)BroadcastStatus.Draft)
            {
                // Protection is asked for when sending; the same password protects every PDF.
                var password = StartMethods.GetPassword(OwnerWindow);
                if (!string.IsNullOrEmpty(password))
                    foreach (var attachment in Attachments)
                        attachment.Content = PdfHelper.EncryptFileContent(attachment.FileName, attachment.Content, password);
            }

            // The broadcast made by the special start is stored first, so it keeps its invoice or
            // report; the editor then saves it as an existing broadcast.
            if (CurrentBroadcast.ID == 0)
            {
                var recipients = CurrentBroadcast.EM_BroadcastRecipients.ToList();
                CurrentBroadcast.EM_BroadcastRecipients.Clear();
                CurrentBroadcast.Created = DateTime.Now;
                CurrentBroadcast.CreatedBy = CommonData.User.UserName;
                CurrentBroadcast.EnumDeliveryType = DeliveryType.Email;
                CurrentBroadcast.Status = status;
                DbContext.EM_Broadcast.Add(CurrentBroadcast);
                DbContext.SaveChanges();
                recipients.ForEach(r => CurrentBroadcast.EM_BroadcastRecipients.Add(r));
            }
            base.SaveBroadcast(status);
        }

        protected override void OnOwnerWindowClosing(object sender, CancelEventArgs e)
        {
            base.OnOwnerWindowClosing(sender, e);
            if (e.Cancel || !Directory.Exists(_directoryPath))
                return;
            foreach (var file in Directory.GetFiles(_directoryPath))
                DropFile(file);
            try
            {
                Directory.Delete(_directoryPath, true);
            }
            catch (IOException)
            {
                // A file still in use keeps the folder.
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
