/*
 * Status values a batch can take; None is the default value, 0.
 */
namespace UniversalInfrastructure.Communication.OhipProcess.Enums
{
    public enum OhipBatchStatusEnum
    {
        None,
        Queued,
        Submitted,
        SubmissionFailed,
        Delivered
    }
}
