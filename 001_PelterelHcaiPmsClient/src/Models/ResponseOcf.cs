using System;

namespace Pelterel.HcaiPms.Client.Models
{
    /// <summary>
    /// The result of submitting a document; Error holds why it failed.
    /// </summary>
    [Serializable]
    public class SubmitResponseOCF
    {
        public ErrorResult Error { get; set; }
    }

    /// <summary>
    /// The result of synchronizing a document or its adjuster response; Error holds why it failed.
    /// </summary>
    [Serializable]
    public class SynchronizeResponceOcf
    {
        public ErrorResult Error { get; set; }
    }
}
