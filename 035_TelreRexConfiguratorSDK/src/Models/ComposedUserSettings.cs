/*
 * Presents one editable view of a single user's settings across several servers, wrapping one
 * IUserSettings per descriptor in the shared users collection. Each shared value is folded from
 * the per-server values: it shows the common value when all servers agree and a neutral default
 * (ZeroLevel, 0 or None) otherwise, with a matching Are...TheSame flag. Writes go out to every
 * wrapped settings object and then the folded value is recomputed. The constructor subscribes to
 * each settings object and to the collection, so descriptors added later join the dictionary;
 * Dispose detaches those handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Enterprise.Domain.Shared.Security;

namespace TelreRex.Configurator.SDK.Models
{
    public class ComposedUserSettings
        : NotifyObject, IUserSettings
    {
        /// <summary>
        /// The dictionary must be filled before the constant values, UpdateAll and the
        /// subscriptions, since all of them read it.
        /// </summary>
        public ComposedUserSettings(string name, ReadOnlyObservableCollection<IUserDescriptor> users)
        {
            Name = name;
            _users = users;
            _settings = _users.ToDictionary(u => u, u => u.GetUserSettings());
            // Fixed at construction: with users at two levels the larger is kept, with none
            // ZeroLevel; users added later do not change it.
            MaxUserAccessLevel = _settings.Count > 0 ? _settings.Values.Max(s => s.MaxUserAccessLevel) : AccessLevel.ZeroLevel;
            // Computed once from the initial users only, by intersecting their per-server option
            // lists.
            PossibleNetworkAdaptersRestrictions = DetectPossibleNetworkRestrictions(_settings.Values.Select(s => s.PossibleNetworkAdaptersRestrictions).ToArray());
            UpdateAll();
            foreach (var settings in _settings.Values)
            {
                settings.PropertyChanged += UserSettingsOnPropertyChanged;
            }
            ((INotifyCollectionChanged)_users).CollectionChanged += OnCollectionChanged;
        }

        public string Name { get; }

        public AccessLevel AccessLevel
        {
            get
            {
                return _accessLevel;
            }
            set
            {
                // When servers differ the shown value is ZeroLevel. Like TxLimit, the
                // AreAccessLevelsTheSame check lets ZeroLevel be applied to unify them.
                if (AreAccessLevelsTheSame && value == _accessLevel)
                {
                    return;
                }
                // Every wrapped object is assigned, whether or not it already holds the value.
                foreach (var settings in _settings.Values)
                {
                    settings.AccessLevel = value;
                }
                // Recomputes from what the servers now report instead of storing value directly,
                // so a server that keeps a different value leaves the composed view mixed.
                UpdateAccessLevel();
            }
        }

        public bool AreAccessLevelsTheSame
        {
            get
            {
                return _areAccessLevelsTheSame;
            }
            private set
            {
                SetProperty(ref _areAccessLevelsTheSame, value);
            }
        }

        public int TxLimit
        {
            get
            {
                return _txLimit;
            }
            set
            {
                // When limits differ the shown value is 0, so the early return applies only when
                // all servers already agree; e.g. servers at 5 and 10 show 0, and assigning 0
                // writes 0 to both, after which AreTxLimitsTheSame becomes true.
                if (AreTxLimitsTheSame && value == _txLimit)
                {
                    return;
                }
                foreach (var settings in _settings.Values)
                {
                    settings.TxLimit = value;
                }
                UpdateTxLimit();
            }
        }

        public bool AreTxLimitsTheSame
        {
            get
            {
                return _areTxLimitsTheSame;
            }
            private set
            {
                SetProperty(ref _areTxLimitsTheSame, value);
            }
        }

        public NetworkAdaptersRestriction NetworkAdaptersRestriction
        {
            get
            {
                return _networkAdaptersRestriction;
            }
            set
            {
                // Same as AccessLevel: with differing servers the value shows None, and the
                // AreNetworkAdaptersRestrictionsTheSame check lets None be applied.
                if (AreNetworkAdaptersRestrictionsTheSame && value == _networkAdaptersRestriction)
                {
                    return;
                }
                foreach (var settings in _settings.Values)
                {
                    settings.NetworkAdaptersRestriction = value;
                }
                UpdateNetworkAdaptersRestriction();
            }
        }

        public bool AreNetworkAdaptersRestrictionsTheSame
        {
            get
            {
                return _areNetworkAdaptersRestrictionsTheSame;
            }
            private set
            {
                SetProperty(ref _areNetworkAdaptersRestrictionsTheSame, value);
            }
        }

        /// <summary>
        /// True when the dictionary holds no settings, either after Remove events drop the last
        /// descriptor or when built from an empty collection.
        /// </summary>
        public bool HasUserBeenRemoved
        {
            get
            {
                return _hasUserBeenRemoved;
            }
            private set
            {
                SetProperty(ref _hasUserBeenRemoved, value);
            }
        }

        /// <summary>
        /// Starts false; it changes only through a per-server HasUnsavedChanges notification and is
        /// cleared by SaveAsync.
        /// </summary>
        public bool HasUnsavedChanges
        {
            get
            {
                return _hasUnsavedChanges;
            }
            private set
            {
                SetProperty(ref _hasUnsavedChanges, value);
            }
        }

        public bool HasExternalChanges
        {
            get
            {
                return _hasExternalChanges;
            }
            private set
            {
                SetProperty(ref _hasExternalChanges, value);
            }
        }

        public AccessLevel MaxUserAccessLevel { get; }

        public IReadOnlyList<NetworkAdaptersRestriction> PossibleNetworkAdaptersRestrictions { get; }

        public void Dispose()
        {
            foreach (var settings in _settings.Values)
            {
                settings.PropertyChanged -= UserSettingsOnPropertyChanged;
            }
            ((INotifyCollectionChanged)_users).CollectionChanged -= OnCollectionChanged;
        }

        /// <summary>
        /// The same password goes to every server's settings; nothing is refolded, as no shown
        /// value depends on it.
        /// </summary>
        public void SetNewPassword(string password)
        {
            foreach (var settings in _settings.Values)
            {
                settings.SetNewPassword(password);
            }
        }

        /// <summary>
        /// All servers save concurrently; if any task faults the await throws and both flags keep
        /// their values. Only when all succeed are they cleared, whatever the per-server flags then
        /// say.
        /// </summary>
        public async Task SaveAsync(Action<string> trace, CancellationToken cancellationToken, bool suppressReconnection = false)
        {
            await Task.WhenAll(_settings.Values.Select(s => s.SaveAsync(trace, cancellationToken, suppressReconnection)));
            HasUnsavedChanges = HasExternalChanges = false;
        }

        /// <summary>
        /// Keeps _settings in step with the descriptor collection, then refolds; e.g. adding a
        /// server whose level differs turns AreAccessLevelsTheSame false and shows ZeroLevel.
        /// Replace, Move and Reset leave the dictionary as it is.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (IUserDescriptor item in args.NewItems!)
                    {
                        var settings = item.GetUserSettings();
                        // Indexer assignment, so a descriptor already present is replaced instead
                        // of throwing as Dictionary.Add would.
                        _settings[item] = settings;
                        settings.PropertyChanged += UserSettingsOnPropertyChanged;
                    }
                    UpdateAll();
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (IUserDescriptor item in args.OldItems!)
                    {
                        _settings.Remove(item);
                    }
                    UpdateAll();
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                default:
                    break;
            }
        }

        /// <summary>
        /// Compares every server with the first: None and OnlyPrimary give false and show None;
        /// OnlyPrimary twice gives true and shows OnlyPrimary. With no servers it reports agreement
        /// and None.
        /// </summary>
        private void UpdateNetworkAdaptersRestriction()
        {
            var first = _settings.Values.FirstOrDefault();
            if (first != null)
            {
                AreNetworkAdaptersRestrictionsTheSame = _settings.Values.All(s => s.NetworkAdaptersRestriction == first.NetworkAdaptersRestriction);
                SetProperty(ref _networkAdaptersRestriction, AreNetworkAdaptersRestrictionsTheSame ? first.NetworkAdaptersRestriction : NetworkAdaptersRestriction.None, nameof(NetworkAdaptersRestriction));
            }
            else
            {
                AreNetworkAdaptersRestrictionsTheSame = true;
                SetProperty(ref _networkAdaptersRestriction, NetworkAdaptersRestriction.None, nameof(NetworkAdaptersRestriction));
            }
        }

        /// <summary>
        /// Same fold for TxLimit with 0 as the mixed value; e.g. 3, 3, 3 shows 3 while 3, 7 shows
        /// 0.
        /// </summary>
        private void UpdateTxLimit()
        {
            var first = _settings.Values.FirstOrDefault();
            if (first != null)
            {
                AreTxLimitsTheSame = _settings.Values.All(s => s.TxLimit == first.TxLimit);
                SetProperty(ref _txLimit, AreTxLimitsTheSame ? first.TxLimit : 0, nameof(TxLimit));
            }
            else
            {
                AreTxLimitsTheSame = true;
                SetProperty(ref _txLimit, 0, nameof(TxLimit));
            }
        }

        /// <summary>
        /// Same fold for AccessLevel with ZeroLevel as the mixed value and as the value for no
        /// servers.
        /// </summary>
        private void UpdateAccessLevel()
        {
            var first = _settings.Values.FirstOrDefault();
            if (first != null)
            {
                AreAccessLevelsTheSame = _settings.Values.All(s => s.AccessLevel == first.AccessLevel);
                SetProperty(ref _accessLevel, AreAccessLevelsTheSame ? first.AccessLevel : AccessLevel.ZeroLevel, nameof(AccessLevel));
            }
            else
            {
                AreAccessLevelsTheSame = true;
                SetProperty(ref _accessLevel, AccessLevel.ZeroLevel, nameof(AccessLevel));
            }
        }

        private void UpdateHasUserBeenRemoved()
        {
            HasUserBeenRemoved = _settings.Count == 0;
        }

        /// <summary>
        /// HasUnsavedChanges and HasExternalChanges are not refolded here; they change only through
        /// per-server notifications and SaveAsync.
        /// </summary>
        private void UpdateAll()
        {
            UpdateAccessLevel();
            UpdateTxLimit();
            UpdateNetworkAdaptersRestriction();
            UpdateHasUserBeenRemoved();
        }

        /// <summary>
        /// ORs the two change flags across servers, so one server with unsaved changes makes the
        /// composed flag true. Other names, such as AccessLevel changed on a single server, are not
        /// refolded here.
        /// </summary>
        private void UserSettingsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(HasUnsavedChanges):
                    HasUnsavedChanges = _settings.Values.Any(s => s.HasUnsavedChanges);
                    break;
                case nameof(HasExternalChanges):
                    HasExternalChanges = _settings.Values.Any(s => s.HasExternalChanges);
                    break;
                default:
                    break;
            }
        }

        private static IReadOnlyList<NetworkAdaptersRestriction> DetectPossibleNetworkRestrictions(IReadOnlyList<IReadOnlyList<NetworkAdaptersRestriction>> restrictions)
        {
            // The two defaults come first in this order; OnlySecondary, if added, comes last.
            var result = new List<NetworkAdaptersRestriction>
            {
                NetworkAdaptersRestriction.None,
                NetworkAdaptersRestriction.OnlyPrimary,
            };
            if (restrictions.Count > 0)
            {
                // OnlyPrimary and None are always offered. OnlySecondary is offered only when every
                // server supports it, so a value that one server cannot take is never offered. No
                // servers: only the two defaults.
                if (restrictions.All(item => item.Contains(NetworkAdaptersRestriction.OnlySecondary)))
                {
                    result.Add(NetworkAdaptersRestriction.OnlySecondary);
                }
            }
            return result;
        }

        private readonly ReadOnlyObservableCollection<IUserDescriptor> _users;

        private AccessLevel _accessLevel;

        private bool _areAccessLevelsTheSame;

        private int _txLimit;

        private bool _areTxLimitsTheSame;

        private NetworkAdaptersRestriction _networkAdaptersRestriction;

        private bool _areNetworkAdaptersRestrictionsTheSame;

        private bool _hasUserBeenRemoved;

        private bool _hasUnsavedChanges;

        private bool _hasExternalChanges;

        /// <summary>
        /// Keyed by the descriptor object; the folds compare against whichever entry Values yields
        /// first.
        /// </summary>
        private readonly Dictionary<IUserDescriptor, IUserSettings> _settings;
    }
}
