using System.Runtime.InteropServices;
using TelreRex.Messaging;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using TelreRex.Utils;
using System;

namespace TelreRex.Archive;

/// <summary>
/// Skip masks are indexed per camera; both lists must hold at least as many entries as the system's
/// camera count or indexing throws.
/// </summary>
internal struct StorageFilter2
{
    /// <summary>Расширенная маска пропуска записей.</summary>
    public IReadOnlyList<uint> RecordSkip { get; }

    /// <summary>Расширенная маска пропуска тревожных записей.</summary>
    public IReadOnlyList<uint> AlarmSkip { get; }

    public StorageFilter2(IReadOnlyList<uint> recordSkip, IReadOnlyList<uint> alarmSkip)
    {
        RecordSkip = recordSkip;
        AlarmSkip = alarmSkip;
    }

    /// <summary>Получить массив байтов для отправки через команду <c>SetArchiveSkipFlags</c>.</summary>
    /// <remarks>Размер в зависимости от типа системы может быть 192, 256 или 1024 байта.</remarks>
    public byte[] GetBytes(DominationVersion version)
    {
        var maxCams = version.MaxCams();
        switch (maxCams)
        {
            case 16:
                return GetBytesFor16Cams();
            case 32:
                return GetBytesForCams(32);
            case 128:
                return GetBytesForCams(128);
            default:
                throw new Exception($"Bad max cams '{maxCams}'!");
        }
    }

    private byte[] GetBytesForCams(int maxCams)
    {
        // Two uint arrays back to back: record masks, then alarm masks; 32 cameras make 256 bytes
        // and 128 make 1024.
        var send = new byte[maxCams * 2 * 4];
        for (var i = 0; i < maxCams; ++i)
        {
            BitConverter.GetBytes(RecordSkip[i]).CopyTo(send, i * 4);
            BitConverter.GetBytes(AlarmSkip[i]).CopyTo(send, (i + maxCams) * 4);
        }
        return send;
    }

    private byte[] GetBytesFor16Cams()
    {
        // 16 cameras use three 64-byte blocks: record, alarm, and a duplicate of the alarm block,
        // which adds up to 192.
        var send = new byte[192];
        for (var i = 0; i < 16; ++i)
        {
            BitConverter.GetBytes(RecordSkip[i]).CopyTo(send, i * 4);
            BitConverter.GetBytes(AlarmSkip[i]).CopyTo(send, (i + 16) * 4);
            // Клиенту дается возможность управлять только видео тревогами или остальными тревогами.
            // Для старого клиента (больше не работает) или DOTS маска тревожных записей продублирована.
            var alarm = AlarmSkip[i];
            BitConverter.GetBytes(alarm).CopyTo(send, (i + 32) * 4);
        }
        return send;
    }
}

[StructLayout(LayoutKind.Sequential)]
internal struct StorageFilter
{
    /// <summary>Маска отображаемых камер.</summary>
    public TelreRexMask CameraMask;

    /// <summary>Маска отображаемых тревог без видеоизображений.</summary>
    public TelreRexMask AlarmMask;

    /// <summary>Маска отображаемых датчиков движений.</summary>
    public TelreRexMask MotionMask;

    /// <summary>Маска отображаемых аналитик.</summary>
    public TelreRexMask AnalyticsMask;

    /// <summary>Маска отображаемых аналитик, содержащих видеоизображения.</summary>
    public TelreRexMask AnalyticsWithVideoMask;

    /// <summary>Маска отображаемых аудиодатчиков.</summary>
    public TelreRexMask AudioMask;

    public MiscMask MiscMask;


    public PlayDirection PlayDirection;

    /// <summary>Изменить положение записи в архивном времени.</summary>
    public uint TimePosition;

    /// <summary>Пропуск кадров при просмотре.</summary>
    public uint SkipFrames;

    /// <summary>Время пропуска кадров в секундах.</summary>
    public uint SkipSeconds;


    public byte[] GetBytes(DominationVersion version)
    {
        // The layout is picked by the camera mask length, not by the version.
        var maxCams = CameraMask.Count;
        switch (maxCams)
        {
            case 16:
                return GetBytes16Cams();
            case 32:
                return GetBytes32Cams();
            case 128:
                return GetBytes128Cams(version);
            default:
                throw new Exception($"Bad max cams '{maxCams}'!");
        }
    }

    private byte[] GetBytes128Cams(DominationVersion version)
    {
        // 128 mask bytes, then misc, direction, two padding bytes, time position and skip seconds
        // make 140 bytes.
        var result = new byte[140];
        var cameraMask = new byte[128];
        FillCameraMask(cameraMask, version);
        var w = new BytesWriter(result);
        w.Write(cameraMask);
        w.Write((byte)MiscMask);
        // Cast through sbyte so a negative direction keeps its two's complement byte.
        w.Write((byte)(sbyte)PlayDirection);
        w.Write((ushort)0);
        w.Write(TimePosition);
        // Пропуск кадров не используется для 128 систем.
        w.Write(SkipSeconds);
        return result;
    }

    private byte[] GetBytes32Cams()
    {
        // Field order and the 28-byte size form the wire layout for 32-camera servers; reordering
        // writes changes the protocol.
        var result = new byte[28];
        var w = new BytesWriter(result);
        w.Write(GetMask32(CameraMask));
        w.Write(GetMask32(AlarmMask));
        w.Write((byte)MiscMask);
        w.Write((byte)(sbyte)PlayDirection);
        w.Write((ushort)0);
        w.Write(TimePosition);
        w.Write(GetMask32(AnalyticsMask));
        w.Write(SkipSeconds);
        w.Write(GetMask32(AudioMask));
        return result;
    }

    private void FillCameraMask(byte[] cameraMask, DominationVersion version)
    {
        for (var i = 0; i < cameraMask.Length; ++i)
        {
            var value = PlayerFilter.None;
            // AnalyticsWithVideoMask может быть false для поддерживающих серверов.
            // Т.к. ключ отсылается во всех командах и даже если пользователь поменяет фильтры архива,
            // то они будут сброшены даже если он не трогает аналитики. Поэтому только для новых серверов поддержка видеотревог.
            if (version.IsAlarmMaskSupported() && AlarmMask[i])
            {
                value |= PlayerFilter.VideoAlarmOnly;
            }
            else if (CameraMask[i])
            {
                value |= PlayerFilter.Video;
            }
            if (AudioMask[i])
            {
                value |= PlayerFilter.Audio;
            }
            if (AnalyticsMask[i])
            {
                value |= PlayerFilter.AnalyticsText;
            }
            if (AnalyticsWithVideoMask[i])
            {
                value |= PlayerFilter.AnalyticsVideo;
            }
            cameraMask[i] = (byte)value;
        }
    }

    private static uint GetMask32(TelreRexMask mask)
    {
        var result = 0u;
        for (var i = 0; i < 32; ++i)
        {
            if (mask[i])
            {
                result |= 1u << i;
            }
        }
        return result;
    }

    private static ushort GetMask16(TelreRexMask mask)
    {
        ushort result = 0;
        for (var i = 0; i < 16; ++i)
        {
            if (mask[i])
            {
                result |= (ushort)(1 << i);
            }
        }
        return result;
    }

    private byte[] GetBytes16Cams()
    {
        // 2+2+2+1+1+4+4+4+2+2 bytes equals 24; the trailing two zero bytes fill the remaining
        // fields.
        var result = new byte[24];
        var w = new BytesWriter(result);
        w.Write(GetMask16(CameraMask));
        w.Write(GetMask16(AlarmMask));
        w.Write(GetMask16(MotionMask));
        w.Write((byte)MiscMask);
        w.Write((byte)(sbyte)PlayDirection);
        w.Write(TimePosition);
        w.Write(SkipFrames);
        w.Write(SkipSeconds);
        w.Write(GetMask16(AudioMask));
        w.Write((ushort)0); // StartWatch + Switches
        return result;
    }
}
