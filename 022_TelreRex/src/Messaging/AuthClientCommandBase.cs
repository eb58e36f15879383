/*
 * Builds the shared 172-byte AUTH_CLIENT payload. It writes a 4-byte header carrying the event
 * access level, then the token, the user id and a name cut to 32 characters, and a subclass then
 * writes permissions from offset 68 onward.
 */
using TelreRex.Utils;
using System;
using System.IO;

namespace TelreRex.Messaging;

internal abstract class AuthClientCommandBase : BinaryCommand
{
    protected const int MaxUserNameLength = 32;
    protected const int MaxChannels = 128;

    private readonly string _token;

    protected abstract void WritePermissions(MemoryStream stream);
    
    internal override BinaryCommands Command => BinaryCommands.AUTH_CLIENT;
    
    private protected ApprovedClientDescription ClientDescription { get; }

    protected AuthClientCommandBase(string token, ApprovedClientDescription clientDescription)
    {
        // Tokens over 16 characters are rejected, and shorter ones are padded with spaces, so abc
        // becomes abc followed by 13 spaces.
        if (token.Length > 16)
        {
            throw new ArgumentException("token should contains 16 chars", nameof(token));
        }

        if (token.Length < 16)
        {
            token = token.PadRight(16);
        }

        _token = token;
     
        ClientDescription = clientDescription;
    }

    protected override byte[] GetData()
    {
        var pack = new byte[172];
        using (var stream = new MemoryStream(pack))
        {
            stream.WriteByte(1);
            stream.WriteByte((byte)ClientDescription.AccessLevelForEvents.ToServerValue());
            stream.WriteByte(0);
            stream.WriteByte(0);
            
            stream.WriteBytes(TelreRexEncoding.Instance.GetBytes(_token));
            stream.WriteBytes(ClientDescription.UserId.ToByteArray());
            
            var userName = ClientDescription.UserName.ToString();
            if (userName.Length > MaxUserNameLength)
            {
                userName = userName[..MaxUserNameLength];
            }
            stream.WriteBytes(TelreRexEncoding.Instance.GetBytes(userName));
            
            // Permissions always start at offset 68, whatever was written before. Unwritten bytes
            // in between stay zero because a new array is zero-filled, and a MemoryStream over a
            // fixed array cannot grow past 172 bytes.
            stream.Seek(68, SeekOrigin.Begin);
            
            WritePermissions(stream);
            
            return pack;
        }
    }
}
