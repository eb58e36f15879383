/*
 * Packs server identifiers, a password, an idempotency key and optional counts into in-memory
 * streams that are rewound before they are returned. Each overload writes its fields in the same
 * order: the server id if there is one, then the password's UTF-8 bytes and the key bytes from
 * AddToStream, then any counts. Fields are joined with no lengths or separators, so the order
 * alone defines the layout. Analytics ids are written as ToByteArray bytes, and video ids as the
 * UTF-8 text of ToString.
 */
using LicenseServer.Domain;
using TelreRex.Enterprise.Domain.Shared;
using System;
using System.IO;
using System.Text;

namespace LicenseServer.Infrastructure;

public static class BinarySerializer
{
    public static Stream Serialize(AnalyticsServerId serverId, string password, IdempotencyKey idempotencyKey, AnalyticsServerLicense license)
    {
        // The capacity is only an initial size, and a MemoryStream grows past it as needed.
        var stream = new MemoryStream(4096);

        stream.Write(serverId.ToByteArray());
        AddToStream(stream, password, idempotencyKey);
        stream.Write(BitConverter.GetBytes(license.MaxChannels));

        // A zero external-channel limit is left out of the stream entirely rather than written as
        // zero bytes.
        if (license.MaxExternalChannels != 0)
        {
            stream.Write(BitConverter.GetBytes(license.MaxExternalChannels));
        }

        // Modules, options and operations each write, for every item in enumeration order, the
        // name's UTF-8 bytes followed by the count's bytes.
        foreach (var item in license.Modules)
        {
            stream.Write(Encoding.UTF8.GetBytes(item.Name));
            stream.Write(BitConverter.GetBytes(item.Count));
        }

        foreach (var item in license.Options)
        {
            stream.Write(Encoding.UTF8.GetBytes(item.Name));
            stream.Write(BitConverter.GetBytes(item.Count));
        }

        foreach (var item in license.Operations)
        {
            stream.Write(Encoding.UTF8.GetBytes(item.Name));
            stream.Write(BitConverter.GetBytes(item.Count));
        }

        return Seek(stream);
    }

    public static Stream Serialize(AnalyticsServerId serverId, string password, IdempotencyKey idempotencyKey)
    {
        var stream = new MemoryStream(256);

        stream.Write(serverId.ToByteArray());
        AddToStream(stream, password, idempotencyKey);

        return Seek(stream);
    }

    public static Stream Serialize(VideoServerId serverId, string password, IdempotencyKey idempotencyKey, uint channelsCount)
    {
        var stream = new MemoryStream(1024);

        stream.Write(Encoding.UTF8.GetBytes(serverId.ToString()));
        AddToStream(stream, password, idempotencyKey);
        // BitConverter uses the machine's byte order, so these four bytes of the uint differ
        // between little-endian and big-endian hosts.
        stream.Write(BitConverter.GetBytes(channelsCount));

        return Seek(stream);
    }

    public static Stream Serialize(VideoServerId serverId, string password, IdempotencyKey idempotencyKey)
    {
        var stream = new MemoryStream(1024);

        stream.Write(Encoding.UTF8.GetBytes(serverId.ToString()));
        AddToStream(stream, password, idempotencyKey);

        return Seek(stream);
    }

    public static Stream Serialize(string password, IdempotencyKey idempotencyKey, uint modulesCount)
    {
        var stream = new MemoryStream(4096);

        AddToStream(stream, password, idempotencyKey);
        stream.Write(BitConverter.GetBytes(modulesCount));

        return Seek(stream);
    }

    public static Stream Serialize(string password, IdempotencyKey idempotencyKey)
    {
        var stream = new MemoryStream(256);

        AddToStream(stream, password, idempotencyKey);

        return Seek(stream);
    }

    private static void AddToStream(MemoryStream stream, string password, IdempotencyKey idempotencyKey)
    {
        stream.Write(Encoding.UTF8.GetBytes(password));
        stream.Write(idempotencyKey.ToByteArray());
    }

    private static Stream Seek(MemoryStream stream)
    {
        // Rewinding to the start lets a caller read every written byte; without it, reading would
        // begin at the end and return nothing.
        stream.Seek(0, SeekOrigin.Begin);

        return stream;
    }
}
