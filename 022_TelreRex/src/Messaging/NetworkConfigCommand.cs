using JetBrains.Annotations;
using System;

namespace TelreRex.Messaging
{
    /// <summary>
    /// Device network settings configuration command
    /// </summary>
    internal sealed class NetworkConfigCommand : StringCommand
    {
        /// <summary>
        /// Every field must be non-null. All five are sent in double quotes with no escaping, so a
        /// double quote inside any of them is refused.
        /// </summary>
        public NetworkConfigCommand([NotNull] string login, [NotNull] string password, [NotNull] string inn, [NotNull] string ip, [NotNull] string mask)
        {
            Login = login ?? throw new ArgumentNullException(nameof(login));
            Password = password ?? throw new ArgumentNullException(nameof(password));
            INN = inn ?? throw new ArgumentNullException(nameof(inn));
            IP = ip ?? throw new ArgumentNullException(nameof(ip));
            Mask = mask ?? throw new ArgumentNullException(nameof(mask));
            if ((Login + Password + INN + IP + Mask).IndexOf('"') >= 0)
                throw new ArgumentException("Field values must not contain a double quote.");
        }

        internal override StringCommands Command { get; } = StringCommands.NETIPCFG;

        public string Login { get; }
        public string Password { get; }
        public string INN { get; }
        public string IP { get; }
        public string Mask { get; }

        protected override string GetText(int protocolVersion) => $"\"{Login}\" \"{Password}\" \"{INN}\" \"{IP}\" \"{Mask}\"";
    }
}
