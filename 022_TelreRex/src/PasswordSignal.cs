/*
 * Wraps a text signal and exposes its whole text, unchanged, as the password state.
 */
using JetBrains.Annotations;

namespace TelreRex
{
    internal class PasswordSignal : TextMessage
    {
        public string PasswordState { get; }

        public PasswordSignal([NotNull] string text) : base(text)
        {
            PasswordState = text;
        }
    }
}
