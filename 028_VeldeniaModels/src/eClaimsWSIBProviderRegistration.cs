/*
 * An entity for a provider registration that is persisted through its plain mapped properties,
 * with unmapped members layered on top for display and binding. The Notify* wrappers write through
 * to the mapped fields and raise change notifications. Computed text such as the address, phone
 * and name strings is rebuilt on every read from FirstName, LastName, the address fields, the
 * linked Resource's Staff and the StaffType codes. IsIndividualProvider compares this
 * registration's TIN with the business center's, so BusinessCenter has to be assigned before that
 * result means anything.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
public class eClaimsWSIBProviderRegistration : AbstractEntity, ICompanyOrProvider, ICloneable
{
    [NotMapped]
    public Business_Center BusinessCenter { get; set; }

    /// <summary>
    /// False only when a business center is set and its eClaimWsibTIN equals this TIN; e.g. both
    /// "123" gives false, "123" vs "456" gives true, and no center gives true.
    /// </summary>
    [NotMapped]
    public bool IsIndividualProvider
    {
        get
        {
            if (BusinessCenter != null)
            {
                return BusinessCenter.eClaimWsibTIN == NotifyWSIBTin ? false : true;
            }
            return true;
        }
    }

    [NotMapped]
    public string FullAddress
    {
        get
        {
            // Builds one line per part: the street only if present, then city/state/zip, then
            // country. The country line is added even when empty, so the result can end in a blank
            // line.
            var address = new System.Text.StringBuilder();

            if (!string.IsNullOrEmpty(this.Street))
                address.AppendLine(this.Street ?? "");

            // With a city: "Springfield, ON K1A". Without one, "State Zip" is trimmed, so a null
            // State and Zip "K1A" gives "K1A" rather than " K1A".
            address.AppendLine(!string.IsNullOrEmpty(this.City) ? (this.City + ", " + this.State + " " + this.Zip) : (this.State + " " + this.Zip).Trim());

            address.AppendLine((this.Country ?? "").Trim());

            return address.ToString();
        }
    }

    [NotMapped]
    public string PhoneNumber
    {
        get
        {
            // Returns the first non-empty number in the order work, mobile, home, other, or empty
            // when there is no linked staff record or every number is blank.
            if (this.NotifyResource != null && this.NotifyResource.Staff != null)
            {
                var staff = this.Resource.Staff;

                if (!string.IsNullOrEmpty(staff.WorkPhone))
                    return staff.WorkPhone;
                else if (!string.IsNullOrEmpty(staff.MobilePhone))
                    return staff.MobilePhone;
                else if (!string.IsNullOrEmpty(staff.HomePhone))
                    return staff.HomePhone;
                else if (!string.IsNullOrEmpty(staff.OtherPhone))
                    return staff.OtherPhone;
            }

            return string.Empty;
        }
    }

    [NotMapped]
    public string FullAddressPhoneEmail
    {
        get
        {
            var address = new System.Text.StringBuilder();

            if (!string.IsNullOrEmpty(this.FullAddress))
                address.AppendLine(this.FullAddress);

            if (!string.IsNullOrEmpty(this.PhoneNumber))
                address.AppendLine(this.PhoneNumber);

            if (this.NotifyResource != null && this.NotifyResource.Staff != null && !string.IsNullOrEmpty(this.Resource.Staff.Email))
                address.AppendLine(this.Resource.Staff.Email);

            // The final Trim drops the trailing newline left by AppendLine and any blank line at
            // the ends, such as an empty country line.
            return address.ToString().Trim();
        }
    }

    private string _facilityWarning;

    [NotMapped]
    public string FacilityWarning { get { return _facilityWarning; } set { _facilityWarning = value; RaisePropertyChanged("FacilityWarning"); } }

    [NotMapped]
    public string NotifyWSIBTin
    {
        get { return this.WSIBTin; }
        // A null is stored as empty. IsIndividualProvider is notified too, because its result
        // depends on this TIN.
        set { this.WSIBTin = value ?? string.Empty; RaisePropertyChanged("NotifyWSIBTin"); RaisePropertyChanged("IsIndividualProvider"); }
    }

    [NotMapped]
    public string NotifyWSIBProviderId { get { return this.WSIBProviderId; } set { this.WSIBProviderId = value; RaisePropertyChanged("NotifyWSIBProviderId"); } }

    [NotMapped]
    public Resource NotifyResource { get { return this.Resource; } set { this.Resource = value; RaisePropertyChanged("NotifyResource"); } }

    [NotMapped]
    public StaffType NotifyStaffType { get { return this.StaffType; } set { this.StaffType = value; RaisePropertyChanged("NotifyStaffType"); } }

    [NotMapped]
    public eClaimsWSIBDeliveryLocationCode NotifyDeliveryOrLocationCode { get { return this.eClaimsWSIBDeliveryLocationCode; } set { eClaimsWSIBDeliveryLocationCode = value; RaisePropertyChanged("NotifyDeliveryOrLocationCode"); } }

    [NotMapped]
    public string CompanyOrProviderNameUO
    {
        // The UO variants put the first name first, while CompanyOrProviderName and the WSIB
        // variants put the last name first.
        get { return this.FirstName + ", " + this.LastName; }
    }

    [NotMapped]
    public string ProviderNameWithCodeValueUO
    {
        get
        {
            var strProviderCodeUO = this.StaffType?.MVACode == null ? string.Empty : " - " + this.StaffType?.MVACode;
            return this.FirstName + ", " + this.LastName + strProviderCodeUO;
        }
    }

    [NotMapped]
    public string CompanyOrProviderName
    {
        get { return this.LastName + ", " + this.FirstName; }
    }

    [NotMapped]
    public string ProviderNameWithCodeValue
    {
        get
        {
            // The " - code" suffix is added only when a WSIBCode exists; e.g. "Doe, Jane" with
            // code "A" gives "Doe, Jane - A", and with no StaffType it gives just "Doe, Jane".
            var strProviderCodeWSIB = this.StaffType?.WSIBCode == null ? string.Empty : " - " + this.StaffType?.WSIBCode;
            return this.LastName + ", " + this.FirstName + strProviderCodeWSIB;
        }
    }

    [NotMapped]
    public string NotifyUserName { get { return this.UserName; } set { this.UserName = value; RaisePropertyChanged("NotifyUserName"); } }

    [NotMapped]
    public string NotifyUserPassword { get { return this.UserPassword; } set { this.UserPassword = value; RaisePropertyChanged("NotifyUserPassword"); } }

    [NotMapped]
    public string CompanyOrProviderNameWsib
    {
        get { return this.LastName + ", " + this.FirstName; }
    }

    [NotMapped]
    public string Tin
    {
        get { return this.WSIBTin; }
    }

    [NotMapped]
    public string ProviderIdWsib
    {
        get { return this.WSIBProviderId; }
    }

    public string BillingNameWsib { get; }

    [NotMapped]
    public string Pin { get { return string.Empty; } }

    [NotMapped]
    public string Wln { get { return string.Empty; } }

    [NotMapped]
    public string Oin { get { return string.Empty; } }

    [NotMapped]
    public string Type
    {
        get { return this.StaffType?.WSIBCode; }
    }

    [NotMapped]
    public bool IsItemAvailable
    {
        get { return this.IsAvailable; }
    }

    [NotMapped]
    public bool IsWsibItemAvailable
    {
        get { return this.IsAvailable; }
    }

    [NotMapped]
    public string ItemId
    {
        // Prefixes the key so provider items stay distinct; e.g. Id 7 gives "Provider7".
        get { return string.Format("Provider{0}", this.Id); }
    }

    [NotMapped]
    public string PayeeType
    {
        get { return "PROVIDER"; }
    }

    [NotMapped]
    public string PayeeDescription
    {
        get { return "Service Provider"; }
    }

    [NotMapped]
    public string Name
    {
        get
        {
            // Null parts concatenate as empty text, so with no StaffType and provider ID "P1" the
            // result is "Jane, Doe (, P1)".
            return this.FirstName + ", " + this.LastName + " (" + StaffType?.WSIBCode + ", " + ProviderIdWsib + ")";
        }
    }

    public int Id { get; set; }
    public string resource_id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Prefix { get; set; }
    public string WSIBProviderId { get; set; }
    public string WSIBTin { get; set; }
    /// <summary>
    /// Kept apart from the eClaimsWSIBDeliveryLocationCode navigation property, which
    /// NotifyDeliveryOrLocationCode wraps instead.
    /// </summary>
    public string DeliveryOrLocationCode { get; set; }
    public int StaffTypesId { get; set; }
    public string Street { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string Zip { get; set; }
    public string Country { get; set; }
    public string UserName { get; set; }
    public string UserPassword { get; set; }
    public bool IsAvailable { get; set; }
    public virtual eClaimsWSIBDeliveryLocationCode eClaimsWSIBDeliveryLocationCode { get; set; }
    public virtual StaffType StaffType { get; set; }
    public virtual Resource Resource { get; set; }

    public object Clone()
    {
        // A shallow copy: the clone shares the same StaffType, Resource, BusinessCenter and
        // location-code objects, so edits to those show up in both.
        return this.MemberwiseClone();
    }
}
}
