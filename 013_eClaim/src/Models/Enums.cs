namespace eClaim.Models
{
    /// <summary>
    /// ClientCaseEHCCoverage.EHCPolicyHolder: 1 when the patient is the policy holder (phIsSame).
    /// </summary>
    public enum EHCPolicyHolder
    {
        IsSelf = 1
    }

    /// <summary>
    /// EHCInvoice.InvoiceStatus of a claim: 0 while it is a draft.
    /// </summary>
    public enum ClaimStatus : short
    {
        Draft = 0
    }

    /// <summary>
    /// Status of a service code: 1 is active, as the other Status columns.
    /// </summary>
    public enum StatusType : short
    {
        Active = 1
    }

    /// <summary>
    /// ServiceCodesGroup.ApplyTo: a group for every service or for one procedure code.
    /// </summary>
    public enum ApplyToType : short
    {
        AllServices = 0,
        ProcedureCode = 1
    }
}
