/*
 * Player status signal. Its text is compared exactly against three keywords; any other text leaves
 * all three flags false.
 */
using JetBrains.Annotations;

namespace TelreRex
{
    internal class PlayerSignal : TextMessage
    {
        public bool IsNoDisks => Text == "nodisks";
        public bool IsConnectionLimit => Text == "limit";
        public bool IsDisconnected => Text == "disconnect";

        public PlayerSignal([NotNull] string text)
            : base(text)
        {
        }
    }
}
