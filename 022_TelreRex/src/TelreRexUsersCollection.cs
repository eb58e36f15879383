/*
 * Holds users keyed by their server index, which is separate from a user's ID. Collection changes
 * are reported through CollectionChanged. Users are created on demand by index. A user is dropped
 * from the collection once a change of its IsEnabled to false is reported.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;

namespace TelreRex
{
    public class TelreRexUsersCollection : NotifyObject, IReadOnlyCollection<TelreRexUser>, INotifyCollectionChanged
    {
        [PublicAPI]
        [CanBeNull]
        public TelreRexUser GetUserByName(string name)
        {
            // Does a linear scan and returns the first match in dictionary order, or null if none
            // is found.
            return _users.Values.FirstOrDefault(u => u.Login == name);
        }

        [PublicAPI]
        public bool TryGetUserByName(string name, out TelreRexUser user, out int userIndex)
        {
            foreach (var pair in  _users)
            {
                if (pair.Value.Login==name)
                {
                    user = pair.Value;
                    userIndex = pair.Key;
                    return true;
                }
            }

            user = null;
            userIndex = -1;
            return false;
        }

        [PublicAPI]
        public bool TryGetUserById(int id, out TelreRexUser user, out int userIndex)
        {
            foreach (var pair in _users)
            {
                if (pair.Value.ID == id)
                {
                    user = pair.Value;
                    userIndex = pair.Key;
                    return true;
                }
            }

            user = null;
            userIndex = -1;
            return false;
        }

        [PublicAPI]
        [CanBeNull]
        public TelreRexUser GetUserByIndex(int index)
        {
            return _users.TryGetValue(index, out var user)
                ? user
                : null;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count => _users.Count;

        public IEnumerator<TelreRexUser> GetEnumerator()
        {
            return _users.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The Add event is raised before the handler is attached. The event carries no index, only
        /// the new user.
        /// </summary>
        internal TelreRexUser GetOrCreateUser(int idx)
        {
            if (!_users.TryGetValue(idx, out var user))
            {
                _users[idx] = user = new TelreRexUser();
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<TelreRexUser>{user}));
                user.PropertyChanged += UserOnPropertyChanged;
            }

            return user;
        }

        /// <summary>
        /// The method returns as soon as it removes an entry, so the foreach loop never continues
        /// over a dictionary that has just been modified. A later GetOrCreateUser with the same
        /// index creates a new user object.
        /// </summary>
        private void UserOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName==nameof(TelreRexUser.IsEnabled))
            {
                var user = (TelreRexUser) sender;
                // Disabling removes the user and raises a CollectionChanged Remove event; the
                // handler stays attached.
                if (!user.IsEnabled)
                {
                    foreach (var pair in _users)
                    {
                        if (ReferenceEquals(pair.Value, user))
                        {
                            _users.Remove(pair.Key);
                            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new List<TelreRexUser>{user}));
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The keys are server user indexes. Enumeration, Count and the name lookups all work over
        /// this dictionary.
        /// </summary>
        private readonly Dictionary<int, TelreRexUser> _users = new Dictionary<int, TelreRexUser>();
    }
}
