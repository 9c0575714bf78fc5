/*
 * Converts between a recipient collection and a comma-joined text of their SendTo values for
 * two-way binding. The instance keeps state between calls, so a later Convert on another binding
 * replaces the collection that ConvertBack will edit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using UniversalCommunications;

using DaltaVel;
using DaltaVel.Vm;

namespace DaltaVel.Converters
{
    public class RecipientsToDisplayTextConverter : IValueConverter
    {
        /// <summary>
        /// Holds the collection from the last Convert; ConvertBack edits that instance in place, or
        /// a new one when Convert was given none.
        /// </summary>
        private ICollection<Recipient> recipients;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            recipients = value as ICollection<Recipient>;
            string result = string.Empty;
            if(recipients!= null && recipients.Count > 0)
                result =  recipients.Select(x => x.SendTo).Aggregate((x, y) => x + ", " + y);
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            // If no collection was stored, a new ObservableCollection is created. That new
            // collection is not linked to any source collection.
            recipients = recipients ?? new ObservableCollection<Recipient>();
            if (string.IsNullOrEmpty(text))
            {
                recipients.Clear();
            }
            else
            {
                recipients.Clear();
                // Splits on either commas or semicolons. Each piece is trimmed, and pieces that
                // fail HelperValidation.ValidateEmail, including empty ones from ",,", are dropped
                // without any notice.
                var emails = text.Split(new[] {',', ';'});
                foreach (var email in emails)
                {
                    if (ValidateEmail(email.Trim()))
                    {
                        recipients.Add(new Recipient() { SendTo = email.Trim() });
                    }
                }
            }

            // Returns the same instance it cleared and refilled, so a source holding that
            // collection sees the edits in place.
            return recipients;
        }

        private bool ValidateEmail(string email)
        {
            return HelperValidation.ValidateEmail(email);
        }
    }
}
