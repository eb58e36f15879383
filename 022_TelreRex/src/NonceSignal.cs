/*
 * Wraps a text signal and exposes its whole text, unchanged, as the nonce.
 */
using JetBrains.Annotations;

namespace TelreRex
{
    internal class NonceSignal : TextMessage
    {
        public string Nonce { get; }

        public NonceSignal([NotNull] string text) : base(text)
        {
            Nonce = text;
        }
    }
}
