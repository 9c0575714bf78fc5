/*
 * Maps OhipChargeStatusEnum values to display names and, once in the static constructor, builds
 * three nested lists of those names. CreatedGoodStatuses is contained in CreatedReadyStatuses,
 * which is contained in CreatedWorkStatuses.
 */
namespace UniversalInfrastructure.Communication.OhipProcess.Enums
{
    public static class OhipChargeStatusHelper
    {
        /// <summary>
        /// readonly fixes only the array references. The arrays are shared, so writing an element
        /// changes it for every caller.
        /// </summary>
        public static readonly string[] CreatedReadyStatuses;
        public static readonly string[] CreatedGoodStatuses;
        public static readonly string[] CreatedWorkStatuses;
        static OhipChargeStatusHelper()
        {
            CreatedReadyStatuses = new[]
            {
                OhipChargeStatusEnum.Draft.ToName(),
                OhipChargeStatusEnum.Created.ToName(),
                OhipChargeStatusEnum.CreatedWithErrors.ToName()
            };

            // Ready minus CreatedWithErrors, giving "Draft" and "Created".
            CreatedGoodStatuses = new[]
            {
                OhipChargeStatusEnum.Draft.ToName(),
                OhipChargeStatusEnum.Created.ToName()
            };

            // Ready plus Queued, Submitted, SubmissionFailed, Delivered and ReturnedWithErrors.
            // NotApproved and PartiallyApproved appear in none of the three lists.
            CreatedWorkStatuses = new[]
            {
                OhipChargeStatusEnum.Draft.ToName(),
                OhipChargeStatusEnum.Created.ToName(),
                OhipChargeStatusEnum.CreatedWithErrors.ToName(),
                OhipChargeStatusEnum.Queued.ToName(),
                OhipChargeStatusEnum.Submitted.ToName(),
                OhipChargeStatusEnum.SubmissionFailed.ToName(),
                OhipChargeStatusEnum.Delivered.ToName(),
                OhipChargeStatusEnum.ReturnedWithErrors.ToName()
            };
        }

        /// <summary>
        /// A value with a listed case gets a spaced name; for example, SubmissionFailed gives
        /// "Submit Failed". Any other value, such as Created, falls to the default and returns its
        /// enum name, "Created".
        /// </summary>
        public static string ToName(this OhipChargeStatusEnum status)
        {
            switch (status)
            {
                case OhipChargeStatusEnum.Draft:
                    return "Draft";
                case OhipChargeStatusEnum.CreatedWithErrors:
                    return "Created with errors";
                case OhipChargeStatusEnum.SubmissionFailed:
                    return "Submit Failed";
                case OhipChargeStatusEnum.ReturnedWithErrors:
                    return "Returned with errors";
                case OhipChargeStatusEnum.NotApproved:
                    return "Not approved";
                case OhipChargeStatusEnum.PartiallyApproved:
                    return "Partially approved";
                default:
                    return status.ToString();
            }
        }
    }
}
