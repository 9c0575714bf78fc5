/*
 * Contract for the patient and business values used in a merge. Every member is a read-write
 * string, so an implementer must allow each one to be set.
 */
namespace BroadcastServiceLib.POCO
{
    public interface IMergeDataSource
    {
        string PatientEmail { get; set; }
        string PatientFirstName { get; set; }
        string PatientLastName { get; set; }
        string BusinessName { get; set; }
        string BusinessAddress { get; set; }
        string BusinessPhone { get; set; }
        string BusinessEmail { get; set; }
        string BusinessFax { get; set; }
        string BusinessLink { get; set; }
        string BusinessLogo { get; set; }
    }
}
