/*
 * Splits at the first '=' only, so later '=' signs stay in Value; text without '=' throws.
 */
namespace TelreRex
{
    internal class ValueReply : TextMessage
    {
        public string Key { get; }
        public string Value { get; }

        public ValueReply(string text) : base(text)
        {
            var parts = text.Split(new[] { '=' }, 2);
            Key = parts[0];
            Value = parts[1];
        }
    }
}
