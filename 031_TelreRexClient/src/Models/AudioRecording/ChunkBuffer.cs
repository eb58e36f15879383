/*
 * Collects bytes from successive writes into fixed-size chunks and hands each full chunk to a
 * callback. A partial chunk stays in the buffer until later writes fill it.
 */
using System;

namespace TelreRex.Client.Models.AudioRecording;

public class ChunkBuffer
{
    private readonly int _chunkSize;
    private          int _offset;
    private          byte[] _buffer;

    public ChunkBuffer(int chunkSize)
    {
        if (chunkSize <= 0)
            throw new ArgumentOutOfRangeException(nameof(chunkSize), "Chunk size should be positive!");

        _chunkSize = chunkSize;
    }

    public void Write(byte[] input, Action<byte[]> onNextChunk)
    {
        if (input == null)
            throw new ArgumentNullException(nameof(input));

        if (onNextChunk == null)
            throw new ArgumentNullException(nameof(onNextChunk));

        var dataToCopyCount = input.Length;
        while (dataToCopyCount > 0)
        {
            // A fresh array is made after each emitted chunk, so the callback may keep the array
            // it receives.
            _buffer ??= new byte[_chunkSize];

            var srcIndex       = input.Length - dataToCopyCount;
            var freeSpaceCount = _buffer.Length - _offset;

            // Example with chunk size 160 and offset 100: a 400-byte input copies 60 and emits,
            // then copies 160 and emits, then 160 again and emits. The last 20 bytes stay at
            // offset 20.
            var chunkCount = Math.Min(freeSpaceCount, dataToCopyCount);

            Buffer.BlockCopy(input, srcIndex, _buffer, _offset, chunkCount);
            _offset += chunkCount;
            dataToCopyCount -= chunkCount;

            if (_offset != _chunkSize)
                continue;

            onNextChunk(_buffer);
            _buffer = null;
            _offset = 0;
        }
    }
}
