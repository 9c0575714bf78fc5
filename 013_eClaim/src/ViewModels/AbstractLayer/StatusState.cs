namespace eClaim.ViewModels.AbstractLayer
{
    /// <summary>
    /// Billing status of a charge (ClientCaseCharge.BilledToStatus): 0 is unbilled, and a charge
    /// opened on an invoice is 1, as the other charges the claim screens put on an invoice.
    /// </summary>
    public enum StatusState : short
    {
        Open = 1
    }
}
