/*
 * Holds an OCF9 record as plain settable properties, with no constructor, collections or
 * navigation properties. A new instance starts with every field at its default: null for strings
 * and nullable fields, and 0 for PerantOCFID.
 */
namespace Veldenia.Models
{
	using System;
	
public partial class OCF9
{

	/// <summary>
	/// The only non-nullable field here, so a new instance reads 0 until a value is set.
	/// </summary>
	public double PerantOCFID { get; set; }

    public bool? IsInvoice { get; set; }

    public string PerantHCAIDocNumber { get; set; }

    public string PolicyNumber { get; set; }

    public string ClaimNumber { get; set; }

    public DateTime? DOA { get; set; }

    public DateTime? DateRevised { get; set; }

    public string ApplicantFirstName { get; set; }

    public string ApplicantLastName { get; set; }

    public string ApplicantMiddleName { get; set; }

    public DateTime? ApplicantDOB { get; set; }

    public string ApplicantGender { get; set; }

    public string ApplicantTelephoneNumber { get; set; }

    public string ApplicantTelephoneNumberExt { get; set; }

    public string ApplicantStreetAddress1 { get; set; }

    public string ApplicantStreetAddress2 { get; set; }

    public string ApplicantCity { get; set; }

    public string ApplicantProvince { get; set; }

    public string ApplicantPostalCode { get; set; }

    public string AdditionalComments { get; set; }

    public string AttachmentsBeingSent { get; set; }

    /// <summary>
    /// Nullable&lt;System.Int32&gt; is int?, so this stays null until a version is assigned.
    /// </summary>
    public Nullable<System.Int32> OCFVersion { get; set; }

    public string IBCInsurerID { get; set; }

    public string IBCBranchID { get; set; }

    public string ApplicantHomeTelephone { get; set; }

}
}
