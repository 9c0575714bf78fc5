/*
 * Holds one contact person's name, title, email with a confirmation copy, telephone and extension,
 * all as plain strings with no defaults.
 */
using System;

namespace Pelterel.HcaiPms.Client.Models
{
    [Serializable]
    public class ContactInfo
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
        public string Email { get; set; }
        public string ConfirmEmail { get; set; }
        public string Telephone { get; set; }
        public string TelephoneExtension { get; set; }
    }
}
