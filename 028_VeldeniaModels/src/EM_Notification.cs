/*
 * Models a notification definition: its Status byte backs the IsAvailable switch, and its
 * DeliveryType text backs the typed EnumDeliveryType. IsCanDelete combines both of these with a
 * list of reserved Type values, so setting IsAvailable also raises a change notice for
 * IsCanDelete. The file collection starts as an empty set, so a new instance can be filled without
 * a null check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class EM_Notification : AbstractEntity
    {
        public EM_Notification()
        {
            this.EM_NotificationFiles = new HashSet<EM_NotificationFiles>();
        }

        /// <summary>
        /// An ID of zero marks a row that has not been saved yet.
        /// </summary>
        [NotMapped]
        public bool IsNew => ID == 0;

        public int ID { get; set; }
        public string Description { get; set; }
        public DateTime Created { get; set; }
        public string CreatedBy { get; set; }
        public byte Status { get; set; }

        [NotMapped]
        public bool IsAvailable
        {
            // Any nonzero Status reads as available, while the setter only ever writes 0 or 1.
            get { return Status != 0; }
            set
            {
                Status = (byte)(value ? 1 : 0);
                RaisePropertyChanged("IsCanDelete");
            }
        }

        public string Type { get; set; }
        public string Params { get; set; }
        public string Schedule { get; set; }
        public Nullable<DateTime> LastSuccessDate { get; set; }
        public string EmailBodyHtml { get; set; }
        public string EmailSubjectPlainText { get; set; }
        public Nullable<DateTime> LastEnabledDate { get; set; }
        public string DeliveryType { get; set; }
        public string EmailSubject { get; set; }
        public string ComputerName { get; set; }
        public string UserName { get; set; }
        public string EventType { get; set; }

        public virtual ICollection<EM_NotificationFiles> EM_NotificationFiles { get; set; }

        /// <summary>
        /// Property Can Delete.
        /// </summary>
        [NotMapped]
        public bool IsCanDelete =>
                !IsAvailable &&
                Type != "Appointment_New" &&
                Type != "DayStart_Remind" &&
                Type != "Appointment_Cancel" &&
                Type != "Appointment_Noshow" &&
                Type != "Appointment_Remind" &&
                Type != "Appointment_Move" &&
                Type != "TelemedicineInvitation" &&
                (EnumDeliveryType == Veldenia.Models.DeliveryType.Email || Type == "Remind2Appointment");


        /// <summary>
        /// Delivery type
        /// </summary>
        [NotMapped]
        public DeliveryType EnumDeliveryType
        {
            get
            {
                // If DeliveryType is null or does not name a member, TryParse fails and the getter
                // returns the enum's zero value. The match is case-sensitive.
                Enum.TryParse<DeliveryType>(DeliveryType, out var deliveryType);
                return deliveryType;
            }
            // Stores the member name, so reading the property back parses to the same value.
            set { DeliveryType = value.ToString(); }
        }
    }
}
