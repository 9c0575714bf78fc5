/*
 * Command listing, for one data item, the piece numbers on offer; the sequence is stored as passed
 * in, with no copy or check.
 */
using BaseCommunications.Commands.AbstractLayer;
using System;
using System.Collections;
using System.Collections.Generic;

namespace BaseCommunications.Commands
{
    [Serializable]
    public class OfferPiecesCommand : AbstractCommand
    {
        public string DataId { get; }
        public IEnumerable<int> PieceIds { get; }

        public OfferPiecesCommand(string dataId, IEnumerable<int> pieceIds)
        {
            DataId = dataId;
            PieceIds = pieceIds;
        }

    }
}
