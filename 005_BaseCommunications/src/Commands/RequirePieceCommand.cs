/*
 * Command asking for a piece of a data item; PieceId is nullable, so a request can be built
 * without a piece number.
 */
using BaseCommunications.Commands.AbstractLayer;
using System;

namespace BaseCommunications.Commands
{
    [Serializable]
    public class RequirePieceCommand : AbstractCommand
    {
        public string DataId { get; }
        public int? PieceId { get; }

        public RequirePieceCommand(string dataId, int? pieceId)
        {
            DataId = dataId;
            PieceId = pieceId;
        }

    }
}
