namespace TelreRex.Messaging
{
    /// <summary>
    /// Every field is sent in double quotes, so a double quote inside one is refused. Nulls are not
    /// checked and end up as empty quotes.
    /// </summary>
    internal sealed class ConfigureNetSettingsCommand : StringCommand
    {
        public ConfigureNetSettingsCommand(string login, string password, string serverInn, string ip, string mask)
        {
            Login = login;
            Password = password;
            ServerInn = serverInn;
            IP = ip;
            Mask = mask;
            if ((login + password + serverInn + ip + mask).IndexOf('"') >= 0)
                throw new ArgumentException("Field values must not contain a double quote.");
        }

        internal override StringCommands Command { get; } = StringCommands.NETIPCFG;

        public string Login { get; }
        public string Password { get; }
        public string ServerInn { get; }
        public string IP { get; }
        public string Mask { get; }

        protected override string GetText(int protocolVersion) => $"\"{Login}\" \"{Password}\" \"{ServerInn}\" \"{IP}\" \"{Mask}\"";
    }
}
