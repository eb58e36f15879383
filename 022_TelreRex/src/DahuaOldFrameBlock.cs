/*
 * Splits old-format Dahua MPEG-4 image data into chunks. Three-byte start codes are grouped by the
 * byte that follows them. When there is no 0xFA marker, or there is any 0xFB marker, the data
 * stays one chunk; otherwise it is cut at each 0xFA. StripHeadersAndAddTrailer then trims the
 * start of every chunk but the last and copies the last into a new array that ends with
 * Mpeg4Trailer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace TelreRex
{
    internal abstract class DahuaOldFrameBlock : TelreRexImageBlock
    {
        private static readonly byte[] Nalu = {0x00, 0x00, 0x01};
        private static readonly byte[] NaluExt = {0x00, 0x00, 0x00, 0x01};

        private static readonly byte[] Mpeg4Pattern1 = {0x00, 0x00, 0x01, 0xFA};
        private static readonly byte[] Mpeg4Pattern2 = {0x00, 0x00, 0x01, 0xFB};
        private static readonly byte[] Mpeg4Pattern3 = {0x00, 0x00, 0x01, 0xB6};
        private static readonly byte[] Mpeg4Trailer = {0x00, 0x00, 0x01, 0xFA, 0x00, 0x00, 0x00, 0x00};

        public override ImageCodecType ImageCodecType { get; } = ImageCodecType.Mpeg4;

        public DahuaOldFrameBlock([NotNull] byte[] data)
            : base(data)
        {
        }

        protected override IReadOnlyList<ArraySegment<byte>> Slice()
        {
            var slice = ImageData;

            var indices = GetMpeg4Indices(slice);

            var chunks = new List<ArraySegment<byte>>();

            // 250 is 0xFA. Either branch yields at least one chunk, so the trailer step always has
            // a last chunk. A lone chunk gets the trailer and no stripping.
            if (indices.TryGetValue(0xFB, out _) || !indices.TryGetValue(250, out var list))
                chunks.Add(slice);
            else
            {
                // Example: 0xFA markers at 100 and 300 in a segment ending at 500 give chunks
                // [100,300) and [300,500). Bytes before 100 are dropped.
                list.Add(slice.End());
                for (var i = 1; i < list.Count; i++)
                {
                    var start = list[i - 1];
                    var end = list[i];
                    chunks.Add(new ArraySegment<byte>(slice.Array, start, end - start));
                }
            }

            StripHeadersAndAddTrailer(chunks);
            return chunks;
        }

        private static Dictionary<byte, List<int>> GetMpeg4Indices(ArraySegment<byte> slice)
        {
            var indices = ArrayScanner.IndicesOf(slice, Nalu);
            var streams = new Dictionary<byte, List<int>>();
            foreach (var index in indices)
            {
                // A start code with no following byte before the segment end is skipped.
                if (index + 3 >= slice.End())
                    continue;
                var type = slice.Array[index + 3];
                // Keys are the byte after the start code, and each list collects every position
                // where that byte appeared.
                if (!streams.TryGetValue(type, out var list))
                    streams[type] = new List<int> {index};
                else
                    list.Add(index);
            }

            return streams;
        }

        /// <summary>
        /// Every chunk but the last loses its first 8 bytes. The last chunk is copied into a new
        /// array with the 8-byte Mpeg4Trailer appended.
        /// </summary>
        private static void StripHeadersAndAddTrailer(List<ArraySegment<byte>> chunks)
        {
            for (var i = 0; i < chunks.Count; i++)
            {
                var last = i + 1 == chunks.Count;
                var chunk = chunks[i];
                if (last)
                {
                    // The last chunk is copied rather than extended, because the trailer must
                    // follow it directly and the shared array has a fixed length.
                    var newarray = new byte[chunk.Count + Mpeg4Trailer.Length];
                    Buffer.BlockCopy(chunk.Array, chunk.Offset, newarray, 0, chunk.Count);
                    Buffer.BlockCopy(Mpeg4Trailer, 0, newarray, chunk.Count, Mpeg4Trailer.Length);
                    chunks[i] = new ArraySegment<byte>(newarray);
                }
                else
                {
                    var offset = Math.Min(chunk.Offset + 8, chunk.Array.Length);
                    var count = Math.Min(chunk.Count, chunk.Array.Length - offset);
                    chunks[i] = new ArraySegment<byte>(chunk.Array, offset, count);
                }
            }
        }
    }
}
