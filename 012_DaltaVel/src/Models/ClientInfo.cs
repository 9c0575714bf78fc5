/*
 * Holds a client's identity, contact details and notification choices; ValidMobilePhone keeps only
 * the digit characters of MobilePhone, so '(555) 123-4567' becomes '5551234567'.
 */
using System.Linq;

namespace DaltaVel.Models
{
    public class ClientInfo
    {
        public double ClientId { set; get; }
        public string FirstName { set; get; }
        public string LastName { set; get; }

        public bool IsActive { set; get; }
        public bool NotifyApptByEmail { set; get; }
        public bool NotifyApptBySms { set; get; }

        public string Email { set; get; }
        public string MobilePhone { set; get; }

        public string ValidMobilePhone
        {
            get
            {
                return new string(MobilePhone.Where(char.IsDigit).ToArray());
            }
        }
    }
}
