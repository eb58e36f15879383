/*
 * Wave provider over a circular byte buffer holding up to bufferDuration of audio. Every read
 * reports the full requested count, with silence filling whatever data is missing. An underrun
 * switches to Buffering, which returns pure silence until the buffer reaches a prefill target.
 * That target grows by half on each underrun and is capped at half the buffer.
 */
using System;
using System.Buffers;
using NAudio.Utils;
using NAudio.Wave;

namespace TelreRex.Play.Audio;

/// Замена BufferedWaveProvider. 
public class MyBufferedWaveProvider : IWaveProvider
{
    private State _state;
    private int _prefillTarget;
    private readonly MyCircularBuffer _circularBuffer;

    private enum State
    {
        Normal,
        Buffering,
    }
    
    public int BufferLength { get; }
    public TimeSpan BufferDuration { get; }

    public TimeSpan BufferedDuration => TimeSpan.FromSeconds((double)_circularBuffer.Count / WaveFormat.AverageBytesPerSecond);

    public WaveFormat WaveFormat { get; }
    
    public MyBufferedWaveProvider(WaveFormat waveFormat, TimeSpan bufferDuration)
    {
        WaveFormat = waveFormat;
        BufferDuration = bufferDuration;
        // For example, 16 kHz 16-bit mono is 32000 bytes per second, so 2 seconds gives 64000
        // bytes.
        BufferLength = (int)(waveFormat.AverageBytesPerSecond * BufferDuration.TotalSeconds);
        _circularBuffer = new MyCircularBuffer(BufferLength);

        _state = State.Normal;
    }
    
    public int Write(byte[] buffer, int offset, int count)
    {
        return _circularBuffer.Write(buffer, offset, count);
    }

    public int Read(byte[] buffer, int offset, int count)
    {
        switch (_state)
        {
            case State.Normal:
                var readed = _circularBuffer.Read(buffer, offset, count);
                if (readed < count)
                {
                    Array.Clear(buffer, offset + readed, count - readed);
                    // The first underrun targets the size of the short read; later ones grow by
                    // half (3200, 4800, 7200...). It is never reset, so growth persists across
                    // underruns.
                    _prefillTarget = _prefillTarget == 0 ? count : _prefillTarget + _prefillTarget / 2;

                    if (_prefillTarget > BufferLength / 2)
                    {
                        _prefillTarget = BufferLength / 2;
                    }

                    _state = State.Buffering;
                }

                // Reports count even when the tail was zero-filled.
                return count;

            case State.Buffering:
                if (_circularBuffer.Count >= _prefillTarget)
                {
                    _state = State.Normal;
                    // Once the target is reached, the same call reads normally.
                    goto case State.Normal;
                }

                break;
        }

        // Звук буфферизируется и не отдается в драйвер
        Array.Clear(buffer, offset, count);
        return count;
    }

    /// <summary>
    /// The form NAudio's output reads; it reads as the array form does.
    /// </summary>
    public int Read(Span<byte> buffer)
    {
        // A rented array may be longer than requested; only the first buffer.Length bytes are
        // used.
        var bytes = ArrayPool<byte>.Shared.Rent(buffer.Length);
        try
        {
            var read = Read(bytes, 0, buffer.Length);
            bytes.AsSpan(0, read).CopyTo(buffer);
            return read;
        }
        finally
        {
            ArrayPool<byte>.Shared.Return(bytes);
        }
    }

    public void ClearBuffer()
    {
        // Leaves _state and _prefillTarget unchanged.
        _circularBuffer.Reset();
    }
}
