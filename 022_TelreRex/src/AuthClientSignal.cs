/*
 * Parses a signal like `<number> guid=<hex>` into an unsigned InternalId and a Guid; if the second
 * token is not guid, a FormatException is thrown.
 */
using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex
{
    internal class AuthClientSignal : TextMessage
    {
        public uint InternalId { get; }

        public Guid Id { get; }

        public AuthClientSignal([NotNull] string text) : base(text)
        {
            var st = new StringTokenizer(text);
            InternalId = uint.Parse(st.GetTokenOrReminder(' '));
            if (st.GetTokenOrReminder('=') != "guid")
                throw new FormatException();
            // Quotes around the hex are trimmed before decoding, and the decoded bytes feed the
            // Guid constructor, which needs exactly 16.
            Id = new Guid(Convert.FromHexString(st.GetTokenOrReminder(' ').Trim('"')));
        }
    }
}
