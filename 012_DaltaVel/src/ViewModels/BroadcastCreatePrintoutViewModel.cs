using System.Windows;
using Veldenia.Models;

namespace DaltaVel.ViewModels
{
    /// <summary>
    /// The e-mail window of the SendPrintout special start: the PDFs of a folder sent to a patient
    /// (patientId 0: recipients are chosen by the user).
    /// </summary>
    public class BroadcastCreatePrintoutViewModel : BroadcastCreateInvoiceViewModel
    {
        public BroadcastCreatePrintoutViewModel(Window ownerWindow, string directoryPath, double patientId)
            : base(ownerWindow, directoryPath, new EM_Broadcast { Description = "Printout", EmailSubjectPlainText = "Printout", EmailBodyHtml = string.Empty }, patientId)
        {
        }
    }
}
