/*
 * Describes one server user as properties mapped to server setting names. Most setters are
 * private, with ID as the exception. Deny groups four restriction sets for camera, sound, misc and
 * network access.
 */
using TelreRex.Enterprise.Domain.Shared.Security;

namespace TelreRex
{
    public class TelreRexUser : NotifyObject
    {
        /// <summary>
        /// Lets internal code read the misc restrictions as ITelreRexDeny without the concrete
        /// type.
        /// </summary>
        internal interface IDenyAccess
        {
            /// <summary>
            /// The explicit implementation in DenyAccess returns the same TelreRexDeny instance as
            /// the public Misc property.
            /// </summary>
            ITelreRexDeny Misc { get; }
        }

        public class DenyAccess : IDenyAccess
        {
            ITelreRexDeny IDenyAccess.Misc => Misc;

            [ServerSetting("camera")]
            public TelreRexDeny Camera { get; } = new TelreRexDeny();

            [ServerSetting("sound")]
            public TelreRexDeny Sound { get; } = new TelreRexDeny();

            [ServerSetting("misc")]
            public TelreRexDeny Misc { get; } = new TelreRexDeny();

            [ServerSetting("net")]
            public TelreRexNetDeny Net { get; } = new TelreRexNetDeny();
        }


        private AccessLevel _accessLevel;

        private bool _isEnabled;

        private int _id;

        private int _txLimit;

        private string _login;

        private string _password;

        /// <summary>
        /// Fixed login names for the built-in root and guest accounts.
        /// </summary>
        public const string RootName = "root";

        public const string GuestName = "guest";

        [ServerSetting("accesslevel")]
        public AccessLevel AccessLevel
        {
            get => _accessLevel;
            private set => SetProperty(ref _accessLevel, value);
        }

        [ServerSetting("enabled")]
        public bool IsEnabled
        {
            get => _isEnabled;
            private set => SetProperty(ref _isEnabled, value);
        }

        [ServerSetting("id")]
        public int ID
        {
            get => _id;
            // Unlike the other properties, this setter is public, so code outside the class can
            // change a user's ID.
            set => SetProperty(ref _id, value);
        }

        [ServerSetting("txlimit")]
        public int TxLimit
        {
            get => _txLimit;
            private set => SetProperty(ref _txLimit, value);
        }

        [ServerSetting("login")]
        public string Login
        {
            get => _login;
            private set => SetProperty(ref _login, value);
        }

        [ServerSetting("password")]
        public string Password
        {
            get => _password;
            private set => SetProperty(ref _password, value);
        }

        /// <summary>
        /// The instance is fixed for the user's lifetime. Settings under "deny" update the objects
        /// inside it rather than replacing it.
        /// </summary>
        [ServerSetting("deny")]
        public DenyAccess Deny { get; } = new DenyAccess();
    }
}
