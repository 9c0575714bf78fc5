using System;

namespace Pelterel.HcaiPms.Client.Enums
{
    [Serializable]
    public enum HcaiQueue
    {
        None,
        Drafts,
        ReadyToSubmit,
        SubmissionFailed,
        SuccessfullyDelivered,
        AdjusterResponse
    }
}
