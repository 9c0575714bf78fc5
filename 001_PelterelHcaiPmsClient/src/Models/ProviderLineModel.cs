/*
 * Declares ProviderLineModel, a serializable type that carries no data of its own.
 */
using System;

namespace Pelterel.HcaiPms.Client.Models
{
    [Serializable]
    public class ProviderLineModel
    {
    }
}
