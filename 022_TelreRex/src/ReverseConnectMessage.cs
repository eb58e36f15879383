/*
 * Two forms of an uplink registration message share IRegisterUplinkMessage: a space-separated text
 * form and a signed binary form. The binary form is built only through TryCreate, which checks
 * lengths and slices the fields from the buffer. It keeps the raw INN and nonce bytes so that
 * GetValidatedData can rebuild a byte sequence together with a session key supplied by the caller.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex;

class RegisterUplinkMessage : TextMessage, IRegisterUplinkMessage
{
    public string? Inn { get; }
    public string? Title { get; }
    public string? Nonce { get; }

    public RegisterUplinkMessage([NotNull] string text) : base(text)
    {
        // Fields are positional: part 0 is Inn, part 2 is the title with surrounding quotes
        // removed and part 3 is the nonce, while part 1 is not used. Example: 123 x "Shop" abc
        // gives Inn 123, Title Shop and Nonce abc, and missing parts leave their properties null.
        var parts = text.Split(' ');
        if (parts.Length >= 1)
        {
            Inn = parts[0];
        }
        if (parts.Length >= 3)
        {
            Title = parts[2].Trim('"');
        }
        if (parts.Length >= 4)
        {
            Nonce = parts[3];
        }
    }
}

class RegisterUplinkSignedMessage : BinaryMessage, IRegisterUplinkMessage
{
    private readonly ArraySegment<byte> _innBytes;
    private readonly ArraySegment<byte> _nonceBytes;

    public byte Version { get; }
    public bool IsRoot { get; }
    public string Inn { get; }
    public string Title { get; }
    public string Nonce { get; }
    public ArraySegment<byte> Sign { get; }
    public ArraySegment<byte> PublicKey { get; }

    RegisterUplinkSignedMessage(
        byte version,
        bool isRoot,
        string inn, 
        string title, 
        string nonce, 
        ArraySegment<byte> sign, 
        ArraySegment<byte> publicKey, 
        ArraySegment<byte> data, 
        ArraySegment<byte> innBytes,
        ArraySegment<byte> nonceBytes)
    :base(data)
    {
        _innBytes = innBytes;
        _nonceBytes = nonceBytes;
        Version = version;
        IsRoot = isRoot;
        Inn = inn;
        Title = title;
        Nonce = nonce;
        Sign = sign;
        PublicKey = publicKey;
    }

    public static bool TryCreate(ArraySegment<byte> data, out RegisterUplinkSignedMessage? message)
    {
        message = null;

        if (data.Count < 6)
        {
            return false;
        }
        var version = data[0];
        var isRoot = data[1] != 0;
        var innLength = data[2];
        var titleLength = data[3];
        var signLength = data[4];
        var publicKeyLength = data[5];

        // After the 6-byte header come the INN, a fixed 16-byte nonce, the title, the signature
        // and the public key. Example: lengths of 10, 5, 64 and 32 need at least 133 bytes.
        if (data.Count < 6 + innLength + 16 + titleLength + signLength + publicKeyLength)
        {
            return false;
        }

        var offset = 6;

        var innBytes = data.Slice(offset, innLength);
        offset += innLength;
        var inn = System.Text.Encoding.ASCII.GetString(innBytes);
        
        var nonceBytes = data.Slice(offset, 16);
        var nonce = System.Text.Encoding.ASCII.GetString(nonceBytes);
        offset += 16;

        var title = TelreRexEncoding.ReencodeTo1251(TelreRexEncoding.Instance.GetString(data.Slice(offset, titleLength)));
        offset += titleLength;

        var sign = data.Slice(offset, signLength);
        offset += signLength;

        var publicKey = data.Slice(offset, publicKeyLength);

        message = new RegisterUplinkSignedMessage(version, isRoot, inn, title, nonce, sign, publicKey, data, innBytes, nonceBytes);
        return true;
    }

    /// <summary>
    /// Concatenates the INN bytes, one byte of 1 or 0 for IsRoot, the session key's four bytes in
    /// host order and the 16 nonce bytes. For a 10-byte INN the result is 31 bytes.
    /// </summary>
    public byte[] GetValidatedData(uint sessionKey)
    {
        return _innBytes
            .Concat(Enumerable.Repeat(IsRoot ? (byte)1 : (byte)0, 1))
            .Concat(BitConverter.GetBytes(sessionKey))
            .Concat(_nonceBytes)
            .ToArray();
    }
}
