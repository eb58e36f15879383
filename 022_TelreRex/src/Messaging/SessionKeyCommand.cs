/*
 * Serializes just the 4 key bytes in machine byte order, with no command header, for any protocol
 * version.
 */
using System;

namespace TelreRex.Messaging
{
    internal sealed class SessionKeyCommand : ISerializableCommand
    {
        private readonly uint _key;

        public SessionKeyCommand(uint key)
        {
            _key = key;
        }

        public byte[] Serialize(int protocolVersion) => BitConverter.GetBytes(_key);
    }
}
