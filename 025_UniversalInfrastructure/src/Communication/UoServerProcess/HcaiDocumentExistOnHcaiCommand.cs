/*
 * UoServer HCAI command keyed by an HCAI number and document type. Exists is settable and starts
 * false.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.UoServerProcess
{
    [Serializable]
    public class HcaiDocumentExistOnHcaiCommand : AbstractUoServerCommand
    {
        public string HcaiNumber { get; }
        public string OcfType { get; }
        public bool Exists { get; set; }

        public HcaiDocumentExistOnHcaiCommand(string hcaiNumber, string ocfType,
                                              string userName, string connectionString, Actions action = Actions.none)
                                            : base(userName, connectionString, action)
        {
            // Only IsHcai is changed, so IsNeedHcaiClient keeps the base default true.
            IsHcai = true;

            HcaiNumber = hcaiNumber;
            OcfType = ocfType;
        }
    }
}
