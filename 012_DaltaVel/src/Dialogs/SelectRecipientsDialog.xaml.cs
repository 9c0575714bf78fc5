/*
 * Builds the recipient list from the database before the window is created and adds the current
 * recipients, checked. A search box then filters the default collection view of that list. OK
 * commits any open grid edit and returns the checked rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Client.Base.Dialogs.AbstractLayer;
using DaltaVel.Models;
using DaltaVel.Vm;

namespace DaltaVel.Dialogs
{
    /// <summary>
    /// Picks the recipients of a broadcast among the active patients that have an e-mail address
    /// (isEmail) or a mobile phone; the current recipients come checked. Result holds the checked ones.
    /// </summary>
    public partial class SelectRecipientsDialog
    {
        /// <summary>
        /// A change of SearchText refreshes the default view, so Matches runs again on every row.
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register(nameof(SearchText), typeof(string), typeof(SelectRecipientsDialog),
            new PropertyMetadata((d, e) => CollectionViewSource.GetDefaultView(((SelectRecipientsDialog)d).Candidates).Refresh()));


        public SelectRecipientsDialog(Recipient[] recipients, int? broadcastId, bool isEmail)
        {
            // ToList brings the clients into memory before the contact check, which tests Email or
            // MobilePhone by isEmail.
            var clients = DbContext.Clients.Where(c => c.active_client != 0)
                .Select(c => new ClientInfo { ClientId = c.client_id, FirstName = c.first_name, LastName = c.last_name, Email = c.Email, MobilePhone = c.MobilePhone })
                .ToList()
                .Where(c => !string.IsNullOrWhiteSpace(isEmail ? c.Email : c.MobilePhone));
            // The address is the trimmed e-mail, or ValidMobilePhone for SMS; every new row starts
            // as Pending.
            Candidates = clients.Select(c => new Recipient
            {
                PatientId = (long)c.ClientId,
                FirstName = c.FirstName,
                LastName = c.LastName,
                SendTo = isEmail ? c.Email.Trim() : c.ValidMobilePhone,
                Status = "Pending"
            }).ToList();
            // The current recipients stay checked, with their own rows (and ids) when they are not patients.
            foreach (var recipient in recipients)
            {
                // A match needs both the same patient and the same address, ignoring case. A
                // patient whose stored address changed gets a second row with the old address.
                var candidate = Candidates.FirstOrDefault(c => c.PatientId == recipient.PatientId && string.Equals(c.SendTo, recipient.SendTo, StringComparison.OrdinalIgnoreCase));
                if (candidate == null)
                    Candidates.Insert(0, candidate = new Recipient { PatientId = recipient.PatientId, FirstName = recipient.FirstName, LastName = recipient.LastName, SendTo = recipient.SendTo, Status = recipient.Status });
                // Copying Id lets the saved row keep the existing recipient's id.
                candidate.Id = recipient.Id;
                candidate.IsSelected = true;
            }
            // The filter is set on the default view, which the grid bound by InitializeComponent
            // uses.
            CollectionViewSource.GetDefaultView(Candidates).Filter = Matches;
            InitializeComponent();
            SaveCommand.Name = "Ok";
            DiscardCommand.Name = "Cancel";
        }

        public List<Recipient> Candidates { get; }

        public IEnumerable<Recipient> Result { get; private set; }

        public string SearchText
        {
            get => (string)GetValue(SearchTextProperty);
            set => SetValue(SearchTextProperty, value);
        }

        private bool Matches(object item)
        {
            var recipient = (Recipient)item;
            // A blank search shows all rows. Otherwise the trimmed text must appear, ignoring
            // case, in the first name, last name or address: "smi" matches "Smith". A null field
            // never matches, because the null-conditional gives null and null >= 0 is false.
            return string.IsNullOrWhiteSpace(SearchText)
                || new[] { recipient.FirstName, recipient.LastName, recipient.SendTo }.Any(text => text?.IndexOf(SearchText.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);
        }

        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            // Committing first counts a checkbox still being edited in the current row.
            RecipientsGrid.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Row, true);
            Result = Candidates.Where(c => c.IsSelected).ToList();
            DialogResult = true;
        }

        protected override void OnDiscard(object commandParameter) => DialogResult = false;
    }
}
