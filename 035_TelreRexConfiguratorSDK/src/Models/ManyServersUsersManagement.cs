/*
 * Merges the user lists of several video servers into one list where each user name appears once,
 * as a composed descriptor holding that user's descriptor from each server that has it. The
 * constructor takes each server's users management, builds the merged list, then attaches one
 * watcher per server; watchers patch later Add and Remove events into the merged list under its
 * SyncRoot lock and rebuild it wholesale on Replace or Reset. Composed descriptors hand out
 * ComposedUserSettings so one edit reaches all servers, and track which servers lack the user.
 * Adding and removing users goes to every server, gathering failures into one AggregateException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.UICommon.Collections;

namespace TelreRex.Configurator.SDK.Models
{
    public class ManyServersUsersManagement :
        IUsersManagement
    {
        private class ServerAndUsersManagement
        {
            public ServerAndUsersManagement(IVideoServer server, IUsersManagement management)
            {
                Server = server;
                Management = management;
            }

            public IVideoServer Server { get; }

            public IUsersManagement Management { get; }
        }

        /// <summary>
        /// One per server: listens to that server's users collection and patches the shared merged
        /// list, matching entries by exact name.
        /// </summary>
        private class UsersWatcher : IDisposable
        {
            public UsersWatcher(IUsersManagement management, AdvancedObservableCollection<IUserDescriptor> users, IReadOnlyList<ServerAndUsersManagement> serversAndManagements, Action onReset)
            {
                _management = management;
                _users = users;
                _serversAndManagements = serversAndManagements;
                _onReset = onReset;

                ((INotifyCollectionChanged)_management.Users).CollectionChanged += OnCollectionChanged;
            }

            public void Dispose()
            {
                ((INotifyCollectionChanged)_management.Users).CollectionChanged -= OnCollectionChanged;
            }

            private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs args)
            {
                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (IUserDescriptor desc in args.NewItems!)
                        {
                            lock (_users.SyncRoot)
                            {
                                // Matched by name, so the same name on two servers joins one
                                // composed entry; the cast holds because only
                                // ComposedUserDescriptor items are ever put in _users.
                                var composed = (ComposedUserDescriptor?)_users.FirstOrDefault(u => u.Name == desc.Name);
                                if (composed != null)
                                {
                                    composed.AddDescriptor(desc);
                                }
                                else
                                {
                                    // First server to report this name: a new composed entry
                                    // starts with just this descriptor.
                                    _users.Add(new ComposedUserDescriptor(desc.Name, [desc], _serversAndManagements));
                                }
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (IUserDescriptor desc in args.OldItems!)
                        {
                            // The lookup, the removal and the empty check are all guarded, as in Add.
                            lock (_users.SyncRoot)
                            {
                                var composed = (ComposedUserDescriptor?)_users.FirstOrDefault(u => u.Name == desc.Name);
                                if (composed != null)
                                {
                                    composed.RemoveDescriptor(desc);
                                    // The entry goes only when no server still holds a descriptor
                                    // for this name; e.g. a user on servers A and B removed from A
                                    // stays listed with B.
                                    if (composed.IsEmpty)
                                    {
                                        _users.Remove(composed);
                                    }
                                }
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Replace:
                    case NotifyCollectionChangedAction.Reset:
                        // Replace and Reset are not patched item by item; the whole merged list is
                        // rebuilt from every server.
                        _onReset();
                        break;
                    case NotifyCollectionChangedAction.Move:
                    default:
                        break;
                }
            }

            private readonly IUsersManagement _management;

            private readonly AdvancedObservableCollection<IUserDescriptor> _users;

            private readonly IReadOnlyList<ServerAndUsersManagement> _serversAndManagements;

            private readonly Action _onReset;
        }

        /// <summary>
        /// One merged user: the per-server descriptors sharing a name, plus the servers where that
        /// name is missing.
        /// </summary>
        private class ComposedUserDescriptor : IComposedUserDescriptor
        {
            public event EventHandler? ServersWithoutThisUserChanged;

            public ComposedUserDescriptor(string name, IReadOnlyList<IUserDescriptor> users, IReadOnlyList<ServerAndUsersManagement> serversAndManagements)
            {
                _serversAndManagements = serversAndManagements;

                Name = name;
                // Copied into its own collection and exposed read-only, so a ComposedUserSettings
                // built from it sees later AddDescriptor and RemoveDescriptor calls as collection
                // events.
                _descriptors = new ObservableCollection<IUserDescriptor>(users);
                Descriptors = new ReadOnlyObservableCollection<IUserDescriptor>(_descriptors);
                // An empty start gives the first update a list to compare with; that update
                // replaces it only if some server lacks the user.
                ServersWithoutThisUser = Array.Empty<IVideoServer>();
                UpdatePropertyServersWithoutThisUser();
            }

            public string Name { get; }

            public bool IsEmpty => Descriptors.Count == 0;

            /// <summary>
            /// Exact names; any other name, including other casings, is not embedded.
            /// </summary>
            public bool IsEmbeddedUser => Name == "root" || Name == "guest";

            public bool IsRoot => Name == "root";

            public IReadOnlyList<IVideoServer> ServersWithoutThisUser { get; private set; }

            private ReadOnlyObservableCollection<IUserDescriptor> Descriptors { get; }

            /// <summary>
            /// Each call makes a new ComposedUserSettings bound to the live descriptor collection;
            /// it subscribes handlers, so whoever takes it should Dispose it.
            /// </summary>
            public IUserSettings GetUserSettings()
            {
                return new ComposedUserSettings(Name, Descriptors);
            }

            /// <summary>
            /// Removes the user on every server in turn, even if some fail; the failures are
            /// rethrown together. A copy is walked, as a removal done drops its descriptor.
            /// </summary>
            public async Task RemoveUserAsync(CancellationToken cancellationToken)
            {
                var exceptions = new List<Exception>();
                foreach (IUserDescriptor desc in Descriptors.ToList())
                {
                    try
                    {
                        await desc.RemoveUserAsync(cancellationToken).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        exceptions.Add(e);
                    }
                }
                if (exceptions.Count > 0)
                {
                    throw new AggregateException(exceptions);
                }
            }

            /// <summary>
            /// Disconnects every server in the group, not only those holding this user.
            /// </summary>
            public void CloseAssociatedServers()
            {
                foreach (ServerAndUsersManagement serverAndManagement in _serversAndManagements)
                {
                    serverAndManagement.Server.Disconnect();
                }
            }

            public void AddDescriptor(IUserDescriptor desc)
            {
                _descriptors.Add(desc);
                UpdatePropertyServersWithoutThisUser();
            }

            public void RemoveDescriptor(IUserDescriptor desc)
            {
                _descriptors.Remove(desc);
                UpdatePropertyServersWithoutThisUser();
            }

            /// <summary>
            /// Asks each server's users management directly by name, not the descriptor list, and
            /// compares in order with the previous list, so the event fires only on a change.
            /// Example: servers A, B, C where only B lacks the name give [B].
            /// </summary>
            private void UpdatePropertyServersWithoutThisUser()
            {
                var resultList = new List<IVideoServer>();
                foreach (ServerAndUsersManagement serverAndManagement in _serversAndManagements)
                {
                    if (serverAndManagement.Management.Users.All(u => u.Name != Name))
                    {
                        resultList.Add(serverAndManagement.Server);
                    }
                }
                if (!resultList.SequenceEqual(ServersWithoutThisUser))
                {
                    ServersWithoutThisUser = resultList;
                    ServersWithoutThisUserChanged?.Invoke(this, EventArgs.Empty);
                }
            }

            private readonly ObservableCollection<IUserDescriptor> _descriptors;

            private readonly IReadOnlyList<ServerAndUsersManagement> _serversAndManagements;
        }

        public ManyServersUsersManagement(IReadOnlyList<IVideoServer> servers)
        {
            // Each server's users management is fetched once here and disposed in Dispose.
            _serversAndManagements = servers.Select(s => new ServerAndUsersManagement(s, s.GetUsersManagement())).ToArray();

            AccessLevel max = _serversAndManagements.Count > 0 ? _serversAndManagements.Max(item => item.Management.MaxUserAccessLevel) : AccessLevel.ZeroLevel;
            // Highest level across servers, capped at MaxUserLevel; with no servers ZeroLevel. A
            // server above MaxUserLevel therefore reports MaxUserLevel here.
            MaxUserAccessLevel = max > AccessLevel.MaxUserLevel ? AccessLevel.MaxUserLevel : max;

            _users = new AdvancedObservableCollection<IUserDescriptor>();
            // Filled before the watchers subscribe; changes raised after they exist are patched in
            // by them.
            ResetUsers();
            Users = new ReadOnlyObservableCollection<IUserDescriptor>(_users);

            // Every watcher shares the same merged list, the same server list and ResetUsers as
            // its reset callback.
            _watchers = _serversAndManagements.Select(item => new UsersWatcher(item.Management, _users, _serversAndManagements, ResetUsers)).ToArray();
        }

        public AccessLevel MaxUserAccessLevel { get; }

        public ReadOnlyObservableCollection<IUserDescriptor> Users { get; }

        /// <summary>
        /// Rebuilds from scratch: flatten all servers' users, group by exact name, one composed
        /// entry per group. Example: alice on A and B and bob on B give two entries, alice with two
        /// descriptors. Old entries are replaced, not updated, and only the swap runs inside the
        /// lock.
        /// </summary>
        private void ResetUsers()
        {
            var userDescriptors = _serversAndManagements
                .SelectMany(item => item.Management.Users.Select(u => new
                {
                    u.Name,
                    Descriptor = u,
                }))
                .GroupBy(obj => obj.Name)
                .Select(group => new ComposedUserDescriptor(group.Key, group.Select(obj => obj.Descriptor).ToArray(), _serversAndManagements))
                .ToArray();

            lock (_users.SyncRoot)
            {
                _users.SetItems(userDescriptors);
            }
        }

        /// <summary>
        /// Watchers are detached first, then each server's users management is disposed; the
        /// servers themselves are not disconnected.
        /// </summary>
        public void Dispose()
        {
            foreach (UsersWatcher watcher in _watchers)
            {
                watcher.Dispose();
            }
            foreach (ServerAndUsersManagement server in _serversAndManagements)
            {
                server.Management.Dispose();
            }
        }

        public Task CopySecuritySettingsAsync(string targetName, string sourceName, Action<string> trace, bool suppressReconnection, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Adds to every server in turn; one server failing does not stop the rest, and all
        /// failures are thrown together afterward, so some servers may have the user even when this
        /// throws.
        /// </summary>
        public void AddUser(NewUserSettings newUser)
        {
            var exceptions = new List<Exception>();
            foreach (ServerAndUsersManagement item in _serversAndManagements)
            {
                try
                {
                    item.Management.AddUser(newUser);
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }
            if (exceptions.Count > 0)
            {
                throw new AggregateException(exceptions);
            }
        }

        /// <summary>
        /// Shared merged list; every write to it is made under its SyncRoot lock.
        /// </summary>
        private readonly AdvancedObservableCollection<IUserDescriptor> _users;

        private readonly IReadOnlyList<ServerAndUsersManagement> _serversAndManagements;

        private readonly IReadOnlyList<UsersWatcher> _watchers;
    }
}
