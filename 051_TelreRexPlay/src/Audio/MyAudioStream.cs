/*
 * Decodes pushed audio messages and writes the samples into a bounded buffered wave provider that
 * NAudio reads. Push blocks the calling thread until every decoded byte has been written, and
 * returns the decoded bytes, or null when decoding fails. Reads and ClearBuffer go straight to the
 * provider.
 */
using System;
using JetBrains.Annotations;
using NAudio.Wave;
using TelreRex.Play.Video;

namespace TelreRex.Play.Audio;

public class MyAudioStream : IAudioStream
{
    private readonly IAudioDecoder _decoder;
    private readonly MyBufferedWaveProvider _buf;

    public WaveFormat WaveFormat => _buf.WaveFormat;
    public TimeSpan BufferedDuration => _buf.BufferedDuration;

    public MyAudioStream(WaveFormat format, TimeSpan bufferDuration, [NotNull] IAudioDecoder decoder)
    {
        _decoder = decoder ?? throw new ArgumentNullException(nameof(decoder));
        
        _buf = new MyBufferedWaveProvider(format, bufferDuration);
    }

    public byte[] Push(IAudioMessage message)
    {
        if (!_decoder.Decode(message, out var samples))
        {
            return null;
        }

        AddSamples(samples, 0, samples.Length);
        return samples;
    }

    private void AddSamples(byte[] buffer, int offset, int count)
    {
        // Write may take fewer bytes than offered, and the rest is retried after 10 ms. For
        // example, 3200 bytes of which 1000 fit continue at offset 1000 with 2200 left.
        while (count != 0)
        {
            var written = _buf.Write(buffer, offset, count);
            count -= written;
            offset += written;

            if (count != 0)
            {
                System.Threading.Thread.Sleep(10);
            }
        } 
    }

    public int Read(byte[] buffer, int offset, int count)
    {
        return _buf.Read(buffer, offset, count);
    }

    public int Read(Span<byte> buffer)
    {
        return _buf.Read(buffer);
    }

    public void ClearBuffer()
    {
        _buf.ClearBuffer();
    }
}
