/*
 * Watches a set of access-related objects and turns changes on any of them into one Changed event.
 * Each constructor hooks PropertyChanged handlers and stores a DisposableToken per handler, built
 * with a lambda that removes that same handler. Dispose disposes every stored token and empties
 * the list. The server watcher covers the server's access, each channel's access and PTZ, and each
 * audio source's access. The user watcher covers the user's AccessLevel and three deny groups.
 * Only objects reachable when the constructor runs are hooked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex.Settings.Security
{
    public abstract class SecuritySetttingsWatcher : IDisposable
    {
        /// <summary>
        /// Passes the watcher itself, so a single handler can tell which of several watchers fired.
        /// </summary>
        public event Action<SecuritySetttingsWatcher> Changed;
        protected void PerformChanged()
        {
            Changed?.Invoke(this);
        }

        /// <summary>
        /// Holds one token per hooked handler; derived constructors fill it and Dispose drains it.
        /// </summary>
        protected readonly List<IDisposable> subscriptions = new List<IDisposable>();

        public void Dispose()
        {
            foreach (var subscription in subscriptions)
                subscription.Dispose();
            // After clearing, a second Dispose call finds nothing and disposes no token twice.
            subscriptions.Clear();
        }
    }

    public class ServerAccessSetttingsWatcher : SecuritySetttingsWatcher
    {
        public ServerAccessSetttingsWatcher([NotNull] DirectConnectedServer server)
        {
            if (server == null)
                throw new ArgumentNullException(nameof(server));

            var access = server.Settings.Access;
            access.PropertyChanged += ServerAccessOnPropertyChanged;
            // The lambda removes the handler from its parameter rather than from the local
            // `access`, so reassigning `access` in the loops below does not change which object
            // gets unhooked.
            subscriptions.Add(new DisposableToken<TelreRexAccess>(access, a => a.PropertyChanged -= ServerAccessOnPropertyChanged));

            // Channels and audio sources are enumerated once here, so ones added to the server
            // later are not watched.
            foreach (var cam in server.Channels)
            {
                access = cam.Access;
                access.PropertyChanged += CamAccessOnPropertyChanged;
                subscriptions.Add(new DisposableToken<TelreRexAccess>(access, a => a.PropertyChanged -= CamAccessOnPropertyChanged));

                var ptz = cam.Ptz;
                ptz.PropertyChanged += CamPtzOnPropertyChanged;
                subscriptions.Add(new DisposableToken<TelreRexChannel.PtzProperties>(ptz, p => p.PropertyChanged -= CamPtzOnPropertyChanged));
            }

            foreach (var audio in server.Audio)
            {
                access = audio.Access;
                access.PropertyChanged += AudioAccessOnPropertyChanged;
                subscriptions.Add(new DisposableToken<TelreRexAccess>(access, a => a.PropertyChanged -= AudioAccessOnPropertyChanged));
            }
        }

        private void CamPtzOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only the PTZ Access property counts; other PTZ property changes never raise Changed.
            if (args.PropertyName == nameof(TelreRexChannel.PtzProperties.Access))
                PerformChanged();
        }

        private void ServerAccessOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PerformChanged();
        }

        private void CamAccessOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PerformChanged();
        }

        private void AudioAccessOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PerformChanged();
        }
    }


    public class UserAccessSetttingsWatcher : SecuritySetttingsWatcher
    {
        public UserAccessSetttingsWatcher([NotNull] TelreRexUser user)
        {
            if (user == null)
                throw new ArgumentNullException(nameof(user));

            user.PropertyChanged += UserOnPropertyChanged;
            subscriptions.Add(new DisposableToken<TelreRexUser>(user, u => u.PropertyChanged -= UserOnPropertyChanged));

            var deny = user.Deny;
            Subscribe(deny.Misc);
            Subscribe(deny.Camera);
            Subscribe(deny.Sound);
        }

        private void UserOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Other user property changes are ignored; only AccessLevel affects security.
            if (args.PropertyName == nameof(TelreRexUser.AccessLevel))
                PerformChanged();
        }

        /// <summary>
        /// All three deny groups share OnDenyPropertyChanged, so a change to any property in any
        /// group raises Changed.
        /// </summary>
        private void Subscribe(TelreRexDeny denyAccess)
        {
            denyAccess.PropertyChanged += OnDenyPropertyChanged;
            subscriptions.Add(new DisposableToken<TelreRexDeny>(denyAccess, deny => deny.PropertyChanged -= OnDenyPropertyChanged));
        }

        private void OnDenyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PerformChanged();
        }
    }
}
