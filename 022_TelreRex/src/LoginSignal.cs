/*
 * Parses the whole signal text as an integer access level; text that is not a number throws.
 */
namespace TelreRex
{
    internal class LoginSignal : TextMessage
    {
        public int AccessLevel { get; }

        public LoginSignal(string text)
            : base(text)
        {
            AccessLevel = int.Parse(text);
        }
    }
}
