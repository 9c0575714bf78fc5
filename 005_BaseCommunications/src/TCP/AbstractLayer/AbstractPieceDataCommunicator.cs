/*
 * Cuts a seekable stream into fixed-size pieces wrapped as PieceDataCommand, numbering each piece
 * by its start offset divided by the piece length. SplitStreamToPieceData rewinds the stream and
 * calls GetPieceDataFromStream until it gets a short or missing piece.
 */
using BaseCommunications.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace BaseCommunications.TCP.AbstractLayer
{
    public abstract class AbstractPieceDataCommunicator : AbstractCommunicator
    {

        public static PieceDataCommand GetPieceDataFromStream(string dataId, Stream stream, int pieceLength)
        {
            // Uses Length and Position, so the stream must support seeking; with nothing left it
            // returns null.
            var remaining = stream.Length - stream.Position;
            if (remaining == 0)
                return null;

            var toRead = remaining < pieceLength ? Convert.ToInt32(remaining) : pieceLength;
            var buffer = new byte[toRead];
            // The piece number comes from the position before the read: with pieceLength 100 and
            // position 250 it is 2.
            var pieceId = Convert.ToInt32(stream.Position / pieceLength);

            stream.Read(buffer, 0, toRead);

            return new PieceDataCommand(dataId, pieceId, buffer);
        }

        public static IEnumerable<PieceDataCommand> SplitStreamToPieceData(string dataId, Stream stream, int pieceLength)
        {
            var result = new List<PieceDataCommand>();

            stream.Position = 0;
            PieceDataCommand pieceDataCommand;

            do
            {
                pieceDataCommand = GetPieceDataFromStream(dataId, stream, pieceLength);
                if (pieceDataCommand == null)
                    break;

                result.Add(pieceDataCommand);

            } while (pieceDataCommand.Data.Length >= pieceLength);

            return result;
        }
    }
}
