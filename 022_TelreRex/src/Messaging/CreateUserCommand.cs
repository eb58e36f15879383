using JetBrains.Annotations;
using System;

namespace TelreRex.Messaging
{
    /// <summary>
    /// A command to add a new user
    /// 
    /// pack[1] = 131
    /// pack[5] = "CREATE"
    /// pack[6] = login, password, access levels (level number delimited by spaces). Deprecated. Number can be '1' or '2' or '3'. 1 - access to events, 2 - access to setup, 3 - access to both
    /// Creating of user could use the following command:
    /// "0:user23;0:1 0 0 1;0:2 2 2;;;10:pass;0:0;0:0;1:8;;;;5:guest;0:"
    /// ClientPassword is "pass" and access to event and setup for server is enough to create new user.This setting also means that server will generate all passwords without access and access level for. NET will be zero levels.
    /// </summary>
    internal class CreateUserCommand : StringCommand
    {
        /// <summary>
        /// Login and password are wrapped in double quotes with no escaping, so a quote inside
        /// either value breaks the fields. AccessLevel is written as a plain number.
        /// </summary>
        public CreateUserCommand([NotNull] string login, [NotNull] string password, int accessLevel)
        {
            Login = login ?? throw new ArgumentNullException(nameof(login));
            Password = password ?? throw new ArgumentNullException(nameof(password));
            AccessLevel = accessLevel;
        }

        internal override StringCommands Command { get; } = StringCommands.CREATE;

        [NotNull]
        public string Login { get; }
        [NotNull]
        public string Password { get; }
        public int AccessLevel { get; }

        /// <summary>
        /// Example: login "bob", password "pw", level 3 gives: user "bob" "pw" 3.
        /// </summary>
        protected override string GetText(int protocolVersion) => $"user \"{Login}\" \"{Password}\" {AccessLevel}";
    }
}
