/*
 * Edits one server user's access level, transfer limit, network adapter restriction and password
 * against a live server. The constructor looks the user up by id; if the user is absent it marks
 * the user removed and stops, creating no settings copies and no watcher. Otherwise it keeps an
 * original snapshot and a clone that the setters write into, and compares the two to set
 * HasUnsavedChanges. A watcher on the user re-reads the server copy on change to set
 * HasExternalChanges and HasUserBeenRemoved. SaveAsync applies the working copy and makes the
 * result the new baseline, and Dispose detaches the watcher when one exists.
 */
using JetBrains.Annotations;
using TelreRex.Configurator.SDK.Diagnostics;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Settings.Security;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Configurator.SDK.Models
{
#pragma warning disable SA1204

    public class UserSettings : NotifyObject, IUserSettings
    {
        private readonly DirectConnectedServer _server;
        private AccessLevel _accessLevel;
        private int _txLimit;
        private NetworkAdaptersRestriction _networkAdaptersRestriction;
        private bool _hasUserBeenRemoved;
        private bool _hasUnsavedChanges;
        private bool _hasExternalChanges;
        /// <summary>
        /// Baseline for the change checks; null when the user was not found.
        /// </summary>
        private TelreRex.UserSettings _original;
        /// <summary>
        /// Working copy sent by SaveAsync; the setters and SetNewPassword write into it.
        /// </summary>
        private TelreRex.UserSettings _actual;
        private readonly TelreRex.Settings.IPropertyWatcher _watcher;

        public int Id { get; }

        public string Name { get; }

        public AccessLevel AccessLevel
        {
            get => _accessLevel;

            set => SetProperty(ref _accessLevel, value, nameof(AccessLevel));
        }

        /// <summary>
        /// Always true, as are the other two Are...TheSame members, because these settings expose a
        /// single user's values.
        /// </summary>
        bool IUserSettings.AreAccessLevelsTheSame => true;

        public int TxLimit
        {
            get => _txLimit;

            set => SetProperty(ref _txLimit, value, nameof(TxLimit));
        }

        bool IUserSettings.AreTxLimitsTheSame => true;

        public NetworkAdaptersRestriction NetworkAdaptersRestriction
        {
            get => _networkAdaptersRestriction;

            set => SetProperty(ref _networkAdaptersRestriction, value, nameof(NetworkAdaptersRestriction));
        }

        bool IUserSettings.AreNetworkAdaptersRestrictionsTheSame => true;

        public bool HasUserBeenRemoved
        {
            get => _hasUserBeenRemoved;

            private set => SetProperty(ref _hasUserBeenRemoved, value, nameof(HasUserBeenRemoved));
        }

        public bool HasUnsavedChanges
        {
            get => _hasUnsavedChanges;

            private set => SetProperty(ref _hasUnsavedChanges, value, nameof(HasUnsavedChanges));
        }

        public bool HasExternalChanges
        {
            get => _hasExternalChanges;

            private set => SetProperty(ref _hasExternalChanges, value, nameof(HasExternalChanges));
        }

        public AccessLevel MaxUserAccessLevel { get; }

        public IReadOnlyList<NetworkAdaptersRestriction> PossibleNetworkAdaptersRestrictions { get; }

        public UserSettings(int id, DirectConnectedServer server)
        {
            Id = id;

            _server = server;

            // Caps the level at AccessLevel.MaxUserLevel: a server whose level is at or below the
            // cap passes its own level through, otherwise the cap is used.
            MaxUserAccessLevel = _server.AccessLevel <= AccessLevel.MaxUserLevel ? _server.AccessLevel : AccessLevel.MaxUserLevel;

            PossibleNetworkAdaptersRestrictions = DetectPossibleNetworkRestrictions(server);

            // Missing user: Id becomes -1 and Name empty, and the constructor returns before the
            // snapshots and the watcher are created.
            if (!server.Security.Users.TryGetUserById(id, out var user, out _))
            {
                HasUserBeenRemoved = true;
                Id = -1;
                Name = string.Empty;
                AccessLevel = AccessLevel.ZeroLevel;
                return;
            }

            _original = new TelreRex.UserSettings(user);
            _actual = _original.Clone();

            HasUserBeenRemoved = _actual.HasUserBeenRemoved;
            // These assignments run after _actual exists, so OnPropertyChanged writes the same
            // values back into it before any edit is made.
            Id = _actual.Id;
            Name = _actual.Name;
            AccessLevel = _actual.AccessLevel;
            TxLimit = _actual.TxLimit;
            NetworkAdaptersRestriction = _actual.NetworkAdaptersRestriction;

            try
            {
                // The watcher stays null when its creation throws UserNotFoundException, and
                // Dispose allows for that.
                _watcher = TelreRex.UserSettings.CreateWatcher(_server, user);
                _watcher.PropertyChanged += WatcherOnPropertyChanged;
            }
            catch (Settings.Security.UserNotFoundException)
            {
                // Ignore if user has been removed
            }
        }

        public void Dispose()
        {
            if (_watcher != null)
            {
                _watcher.PropertyChanged -= WatcherOnPropertyChanged;
                _watcher.Dispose();
            }
        }

        public void SetNewPassword(string password)
        {
            // The password goes only into the working copy; no property notification is raised,
            // but the unsaved flag is recomputed.
            _actual.NewPassword = password;
            CheckForUnsavedChanges();
        }

        public async Task SaveAsync(Action<string> trace, CancellationToken cancellationToken, bool suppressReconnection = false)
        {
            // The settings the server returns replace both copies, so the next comparison starts
            // from what was applied.
            var actual = await _server.ApplySettingsAsync(_actual, trace, suppressReconnection, cancellationToken).ConfigureAwait(false);
            _actual = actual;
            _original = _actual.Clone();
            HasUnsavedChanges = HasExternalChanges = false;
        }

        private void WatcherOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            CheckForExternalChanges();
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(AccessLevel):
                    // Each editable property is mirrored into the working copy before listeners
                    // are notified, so HasUnsavedChanges is already current when they run.
                    _actual.AccessLevel = AccessLevel;
                    CheckForUnsavedChanges();
                    break;
                case nameof(TxLimit):
                    _actual.TxLimit = TxLimit;
                    CheckForUnsavedChanges();
                    break;
                case nameof(NetworkAdaptersRestriction):
                    _actual.NetworkAdaptersRestriction = NetworkAdaptersRestriction;
                    CheckForUnsavedChanges();
                    break;
            }

            base.OnPropertyChanged(propertyName);
        }

        private void CheckForUnsavedChanges()
        {
            HasUnsavedChanges = !_original.Equals(_actual);
        }

        private void CheckForExternalChanges()
        {
            // When the server yields no settings for this Id, both flags keep their previous
            // values.
            if (_server.TryGetUserSettings(Id, out var user))
            {
                HasUserBeenRemoved = user.HasUserBeenRemoved;
                // Compared against the baseline, not the working copy, so local edits alone do not
                // count as external.
                HasExternalChanges = !_original.Equals(user);
            }
        }

        private static IReadOnlyList<NetworkAdaptersRestriction> DetectPossibleNetworkRestrictions([NotNull] TelreRexServer server)
        {
            // No restriction and the primary adapter are always offered; the secondary adapter only
            // when the server has a second clients adapter installed.
            var restrictions = new List<NetworkAdaptersRestriction>
                               {
                                   NetworkAdaptersRestriction.None,
                                   NetworkAdaptersRestriction.OnlyPrimary,
                               };

            if (server.GetNetworkSettings().ClientsSecondAdapter.IsInstalled)
            {
                restrictions.Add(NetworkAdaptersRestriction.OnlySecondary);
            }

            return restrictions;
        }
    }
#pragma warning restore SA1204
}
