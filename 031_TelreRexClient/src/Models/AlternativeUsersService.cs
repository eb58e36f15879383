/*
 * Keeps a per-server table of substitute login credentials, keyed by Marker, in a user settings
 * section named "AlternativeUsers". The constructor loads the section once, and after that the
 * service works only on that in-memory object: AddUser writes into it, GetUser reads from it, and
 * the same instance is handed to the settings section through the BeforeSaveSection callback.
 * ServerUser is the stored entry, and its private fields are the serialized data members.
 */
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TelreRex.Client.Models
{
    [DataContract(Namespace = "")]
    internal class AlternativeUsersSection
    {
        [DataMember(Name = "Users")]
        public Dictionary<Marker, ServerUser> Users { get; set; }

        public AlternativeUsersSection()
        {
            Users = new Dictionary<Marker, ServerUser>();
        }

        /// <summary>
        /// DataContract deserialization does not run the constructor, so a stored section without a
        /// Users entry would leave the dictionary null. This hook replaces it with an empty one.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (this.Users == null)
            {
                this.Users = new Dictionary<Marker, ServerUser>();
            }
        }
    }

    public class AlternativeUsersService : NotifyObject, IAlternativeUsersService, IDisposable
    {
        private const string SectionName = "AlternativeUsers";
        private readonly AlternativeUsersSection _currentSettings;
        private readonly SettingsSection<AlternativeUsersSection> _settingsSection;

        public AlternativeUsersService(IUserSettingsStorage userSettingsStorage)
        {
            if(userSettingsStorage is null)
                throw new ArgumentNullException(nameof(userSettingsStorage));
            // Must run before Deserialize, which reads from this section.
            _settingsSection = new SettingsSection<AlternativeUsersSection>(userSettingsStorage, SectionName, BeforeSaveSection);
            _currentSettings = Deserialize();
        }

        private AlternativeUsersSection BeforeSaveSection()
        {
            return _currentSettings;
        }

        private AlternativeUsersSection Deserialize()
        {
            return this._settingsSection.Deserialize(() => new AlternativeUsersSection());
        }

        public void AddUser(Marker marker, string login, string password)
        {
            // Uses indexer assignment, so a second call for the same marker replaces the earlier
            // credentials instead of throwing.
            _currentSettings.Users[marker] = new ServerUser(login, password);
        }

        public ICurrentUser GetUser(Marker marker)
        {
            // Returns null when no credentials were added or loaded for the marker.
            return _currentSettings.Users.TryGetValue(marker, out var user) ? user : null;
        }

        public void Dispose()
        {
            _settingsSection.Dispose();
        }
    }


    [DataContract(Namespace = "")]
    public class ServerUser : ICurrentUser
    {
        [DataMember(Name = "LoginName")]
        private string _loginName;
        
        [DataMember(Name = "Password")]
        private string _password;

        public string LoginName => _loginName;

        public string Password => _password;

        UserId? ICurrentUser.UserId => null;

        public ServerUser(string loginName, string password)
        {
            _loginName = loginName ?? throw new ArgumentNullException(nameof(loginName));
            _password = password ?? throw new ArgumentNullException(nameof(password));
        }
    }
}
