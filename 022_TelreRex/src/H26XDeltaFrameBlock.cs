/*
 * Reads H264/H265 delta data as a run of records, each a 5-byte header followed by its payload.
 * Each record's time correction is derived from the last byte of its header.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex
{
    internal abstract class H26XDeltaFrameBlock : H26XFrameBlock
    {
        private const int DeltaHeaderSize = 5;

        public override bool IsKeyFrame { get; }

        protected H26XDeltaFrameBlock([NotNull] byte[] data, bool isSubstream, bool isBlock)
            : base(data, isSubstream, !isBlock)
        {
        }

        protected override IReadOnlyList<ArraySegment<byte>> Slice()
        {
            var slice = ImageData;
            var result = new List<ArraySegment<byte>>();
            var index = slice.Offset;
            var end = slice.End();
            while (index < end)
            {
                // Parsing stops and keeps the records already read when fewer than five header
                // bytes remain, or when the count is negative or larger than the bytes left.
                if (DeltaHeaderSize > end - index)
                    return result;
                // The count is the first four header bytes, read by BitConverter in the machine's
                // byte order.
                var count = BitConverter.ToInt32(slice.Array, index);
                index += DeltaHeaderSize;
                if (count < 0 || count > end - index)
                    return result;
                result.Add(new ArraySegment<byte>(slice.Array, index, count));
                index += count;
            }

            return result;
        }

        protected override TimeSpan GetCorrection(ArraySegment<byte> data)
        {
            // The header byte just before the payload, times 10 ms; for example, 7 gives 70 ms.
            return TimeSpan.FromMilliseconds(data.Array[data.Offset - 1] * 10);
        }
    }
}
