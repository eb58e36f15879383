namespace TelreRex.Messaging
{
    /// <summary>
    /// Represents login to the server via token
    /// </summary>
    internal sealed class LoginViaTokenCommand : StringCommand
    {
        private readonly string _token;

        /// <summary>
        /// The token is sent as the raw text payload with no null check.
        /// </summary>
        public LoginViaTokenCommand(string token)
        {
            _token = token;
        }

        internal override StringCommands Command => StringCommands.TOKENLOGIN;

        protected override string GetText(int protocolVersion) => _token;
    }
}
