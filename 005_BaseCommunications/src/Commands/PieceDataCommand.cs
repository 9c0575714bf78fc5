/*
 * Command carrying one piece of a data item: the item id, the piece number, and that piece's bytes
 * in the inherited Data.
 */
using BaseCommunications.Commands.AbstractLayer;
using System;

namespace BaseCommunications.Commands
{
    [Serializable]
    public class PieceDataCommand : AbstractDataCommand
    {
        public string DataId { get; }
        public int PieceId { get; }

        public PieceDataCommand(string dataId, int pieceId, byte[] pieceData) : base(pieceData)
        {
            DataId = dataId;
            PieceId = pieceId;
        }

    }
}
