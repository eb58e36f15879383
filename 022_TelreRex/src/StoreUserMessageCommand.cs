/*
 * Stores a user text message on the server under a message type and source index.
 */
using TelreRex.Utils;

namespace TelreRex
{
    public sealed class StoreUserMessageCommand : BinaryCommand
    {
        internal override BinaryCommands Command { get; } = BinaryCommands.STORE_MSG;

        public byte MessageType { get; }

        public byte SrcIndex { get; }
        public string Message { get; }

        public StoreUserMessageCommand(byte messageType, byte srcIndex, string message)
        {
            MessageType = messageType;
            SrcIndex = srcIndex;
            Message = message;
        }

        protected override byte[] GetData()
        {
            // The encoder is given 3 as its second argument, and the first three bytes of its
            // result are then overwritten: the constant 1, the message type, then the source
            // index.
            var buffer = TelreRexEncoding.ObsoleteEncodeString(Message, 3);
            buffer[0] = 1;
            buffer[1] = MessageType;
            buffer[2] = SrcIndex;
            return buffer;
        }
    }
}
