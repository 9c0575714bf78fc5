/*
 * Describes a message template with a Kind text and a DeliveryType text, which EnumDeliveryType
 * exposes as an enum. Three computed flags pick out specific kinds sent by Email, and the file
 * collection starts empty so a new template can be filled without a null check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Veldenia.Models
{
    public class EM_Template
    {
        public EM_Template()
        {
            this.EM_TemplateFiles = new HashSet<EM_TemplateFiles>();
        }

        /// <summary>
        /// Each flag needs an exact, case-sensitive Kind match together with Email delivery, so an
        /// Invoice template sent by SMS gives false.
        /// </summary>
        [NotMapped]
        public bool IsNewInvoiceTemplate => Kind == "Invoice" && EnumDeliveryType == Veldenia.Models.DeliveryType.Email;
        [NotMapped]
        public bool IsEClaimsResponseNotificationTemplate => Kind == "eClaims_Response_Notification" && EnumDeliveryType == Veldenia.Models.DeliveryType.Email;
        [NotMapped]
        public bool IsEClaimsResponseNotificationPredTemplate => Kind == "Pred_Response_Notification" && EnumDeliveryType == Veldenia.Models.DeliveryType.Email;

        public int TemplateID { get; set; }
        public string Description { get; set; }
        public System.DateTime Created { get; set; }
        public string CreatedBy { get; set; }
        public byte Status { get; set; }
        public string EmailFrom { get; set; }
        public string EmailSubject { get; set; }
        public string EmailBodyHtml { get; set; }
        public string EmailSubjectPlainText { get; set; }
        public string Kind { get; set; }
        public bool CanDelete { get; set; }
        public Nullable<System.DateTime> Modified { get; set; }
        public string ModifiedBy { get; set; }
        public string DeliveryType { get; set; }

        public virtual ICollection<EM_TemplateFiles> EM_TemplateFiles { get; set; }

        /// <summary>
        /// Delivery type
        /// </summary>
        [NotMapped]
        public DeliveryType EnumDeliveryType
        {
            get
            {
                // A null or unknown DeliveryType makes TryParse fail, and the enum's zero value is
                // returned, which is what the flags above then compare.
                Enum.TryParse<DeliveryType>(DeliveryType, out var deliveryType);
                return deliveryType;
            }
            set { DeliveryType = value.ToString(); }
        }

    }
}
