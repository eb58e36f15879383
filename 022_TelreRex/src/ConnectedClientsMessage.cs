/*
 * Splits a packet of size-prefixed records into ConnectedClientInfo entries, where each record's
 * 32-bit size counts its own size field.
 */
using System;
using System.Collections.Generic;

namespace TelreRex;

class ConnectedClientsMessage : BinaryMessage
{
    public IReadOnlyList<ConnectedClientInfo> Clients { get; }
    public ConnectedClientsMessage(byte[] data) : base(data)
    {
        var clients = new List<ConnectedClientInfo>();
        var offset = 0;
        // Parsing stops at a non-positive size or at a record that would run past the end, and any
        // trailing bytes are ignored.
        while (data.Length >= offset + sizeof(int) /*size*/)
        {
            var size = BitConverter.ToInt32(data, offset);
            if (size <= 0 || data.Length < offset + size)
            {
                break;
            }

            // Records shorter than 16 bytes are stepped over without producing an entry. Example:
            // a size of 20 puts the user ID at +4, the port at +8, the IP at +12 and three flag
            // bytes at +16..+18, and the next record begins 20 bytes on.
            if (size >= 16 /*serialized structure is 16 bytes*/)
            {
                int userID = BitConverter.ToInt32(data, offset + 4);
                int port = BitConverter.ToInt32(data, offset + 8);
                int ip = BitConverter.ToInt32(data, offset + 12);
                int connectedInterface = 0;
                byte isPlayer = 0;
                byte isNotificationSubscribed = 0;
                if (size >= 20 /*4 + flags*/)
                {
                    connectedInterface = data[offset + 16];
                    isPlayer = data[offset + 17];
                    isNotificationSubscribed = data[offset + 18];
                }
                var client = new ConnectedClientInfo
                {
                    UserID = userID,
                    Port = port,
                    HostIP = ip,
                    ConnectedInterface = connectedInterface,
                    IsPlayer = isPlayer != 0,
                    IsNotificationSubscribed = isNotificationSubscribed != 0,
                };
                clients.Add(client);
            }

            offset += size;
        }
        Clients = clients;
    }


}
