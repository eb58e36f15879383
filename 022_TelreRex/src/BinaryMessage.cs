/*
 * Base for messages that carry raw bytes. It stores them as an ArraySegment, so it can wrap either
 * a whole array or a slice of one.
 */
using JetBrains.Annotations;

namespace TelreRex
{
    internal abstract class BinaryMessage : TelreRexMessage
    {
        [NotNull]
        protected ArraySegment<byte> Data { get; }

        protected BinaryMessage([NotNull] byte[] data)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
        }

        protected BinaryMessage(ArraySegment<byte> data)
        {
            Data = data;
        }

        public override string ToString() => $"BinaryMessage: length {Data.Count} bytes";
    }
}
