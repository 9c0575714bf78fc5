/*
 * Charge status values with fixed numeric codes. 7 and 8 are not assigned, so casting either of
 * them yields a value that matches no named member.
 */
namespace UniversalInfrastructure.Communication.OhipProcess.Enums
{
    public enum OhipChargeStatusEnum
    {
        Draft = 0,
        CreatedWithErrors = 1,
        Created = 2,
        Queued = 3,
        Submitted = 4,
        SubmissionFailed = 5,
        Delivered = 6,
        ReturnedWithErrors = 9,
        NotApproved = 10,
        PartiallyApproved = 11,
        Approved = 12,
        Overpaid = 13
    }
}
