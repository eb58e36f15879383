/*
 * Base for text messages: it keeps the raw text, rejects null and returns the text unchanged from
 * ToString.
 */
using JetBrains.Annotations;

namespace TelreRex
{
    internal abstract class TextMessage : TelreRexMessage
    {
        [NotNull]
        protected string Text { get; }

        public TextMessage([NotNull] string text)
        {
            Text = text ?? throw new ArgumentNullException(nameof(text));
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
