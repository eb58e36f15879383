/*
 * Keeps the server's user count, highest user ID and user collection, and looks up users by login
 * name through that collection.
 */
using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex
{
    public class TelreRexSecurity : NotifyObject
    {
        private int _userCount;
        private int _maxUserID;

        [ServerSetting("users")]
        internal int UserCount
        {
            get => _userCount;
            private set => SetProperty(ref _userCount, value);
        }

        [ServerSetting("maxuserid")]
        internal int MaxUserID
        {
            get => _maxUserID;
            private set => SetProperty(ref _maxUserID, value);
        }

        /// <summary>
        /// When UserCount changes, a Users notification is raised as well, so bindings to Users
        /// refresh when the count setting changes.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(UserCount))
                base.OnPropertyChanged(nameof(Users));
        }

        [PublicAPI]
        [CanBeNull]
        public TelreRexUser GetUserByName(string name)
        {
            // Returns null when no user in the collection has this login.
            return Users.GetUserByName(name);
        }


        [ServerSetting("user")]
        public TelreRexUsersCollection Users { get; } = new TelreRexUsersCollection();
    }
}
