/*
 * Keeps the server's derived permission flags in step with the current user's rights. It listens
 * to the server's connection state and to its user collection. On either trigger, Resubscribe
 * drops the previous subscriptions, and if the server is connected and has a current user, it
 * hooks that user's property changes, the camera, sound and misc deny sets, and the server access
 * settings, then refreshes security once. Each hooked handler maps a changed property name to the
 * narrowest server, channel or audio update. The constructor does not call Resubscribe, so nothing
 * is hooked until the first trigger, and Dispose detaches from the server's events.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using TelreRex.Utils;

namespace TelreRex
{
    class SecurityObserver:IDisposable
    {
        readonly DirectConnectedServer _server;
        /// <summary>
        /// Token that unhooks every handler attached to the current user; it is replaced on each
        /// Resubscribe.
        /// </summary>
        private DisposableToken<TelreRexUser> _userSubscription;
        /// <summary>
        /// Token that unhooks the access-settings handler; it is replaced together with
        /// _userSubscription.
        /// </summary>
        private DisposableToken<TelreRexAccess> _accessSubscription;


        public SecurityObserver(DirectConnectedServer server)
        {
            this._server = server;
            server.PropertyChanged += ServerOnPropertyChanged;
            server.Security.Users.CollectionChanged += UsersOnCollectionChanged;
        }

        public void Dispose()
        {
            // Unhooks the server events first, then releases the user and access handlers through
            // their tokens; a token is still null if no subscription was ever made.
            _server.Security.Users.CollectionChanged -= UsersOnCollectionChanged;
            _server.PropertyChanged -= ServerOnPropertyChanged;
            _userSubscription?.Dispose();
            _accessSubscription?.Dispose();
        }

        private void ServerOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Both connecting and disconnecting trigger a resubscription; on disconnect this only
            // removes the old handlers.
            if (args.PropertyName == nameof(TelreRexServer.IsConnected))
                Resubscribe();
        }

        void UsersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Only additions are ignored; removing, replacing, moving or resetting users triggers
            // a resubscription.
            if (args.Action != NotifyCollectionChangedAction.Add)
                Resubscribe();
        }

        void Resubscribe()
        {
            // The old handlers are removed before anything else, so a reconnect or a user change
            // does not leave the previous user's handlers attached; on disconnect, or when there
            // is no current user, nothing new is hooked.
            _userSubscription?.Dispose();
            _accessSubscription?.Dispose();

            if (_server.IsConnected)
            {
                var user = _server.GetCurrentUser();
                if (user == null)
                    return;

                user.PropertyChanged += UserOnPropertyChanged;
                user.Deny.Camera.PropertyChanged += DenyCameraOnPropertyChanged;
                user.Deny.Sound.PropertyChanged += DenySoundOnPropertyChanged;
                user.Deny.Misc.PropertyChanged += DenyMiscOnPropertyChanged;

                // The token holds the user object, so the exact instances hooked here are the ones
                // unhooked later, even if GetCurrentUser returns a different object by then.
                _userSubscription = new DisposableToken<TelreRexUser>(user, u =>
                {
                    u.PropertyChanged -= UserOnPropertyChanged;
                    u.Deny.Camera.PropertyChanged -= DenyCameraOnPropertyChanged;
                    u.Deny.Sound.PropertyChanged -= DenySoundOnPropertyChanged;
                    u.Deny.Misc.PropertyChanged -= DenyMiscOnPropertyChanged;
                });

                var access = _server.Settings.Access;
                access.PropertyChanged += AccessOnPropertyChanged;

                _accessSubscription = new DisposableToken<TelreRexAccess>(access, a => a.PropertyChanged -= AccessOnPropertyChanged);

                // A single full refresh after hooking, because the handlers react only to later
                // changes.
                _server.UpdateSecurity();
            }
        }

        void UserOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                // An access level change refreshes the server first and then every channel and
                // audio item; all other user properties are ignored.
                case nameof(TelreRexUser.AccessLevel):
                    _server.UpdateSecurity();
                    foreach (var channel in _server.Channels)
                        channel.UpdateSecurity();
                    foreach (var audio in _server.Audio)
                        audio.UpdateSecurity();
                    break;
            }
        }

        void AccessOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                // Each access property maps to one server flag update, and other property names
                // are ignored; the deny-misc handler uses the same mapping for its 0x10 bit.
                case nameof(TelreRexAccess.Read):
                    _server.UpdateCanConnect();
                    break;
                case nameof(TelreRexAccess.Write):
                    _server.UpdateCanSetup();
                    break;
                case nameof(TelreRexAccess.Play):
                    _server.UpdateCanPlay();
                    break;
                case nameof(TelreRexAccess.PTZ):
                    _server.UpdateCanControl();
                    break;
            }
        }

        void DenyMiscOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // The cast throws InvalidCastException unless the misc deny set raises the detailed
            // int form of the event args.
            var detailedArgs = (DetailedPropertyChangedEventArgs<int>)args;
            // XOR keeps only the bits that flipped: an old value of 0x18 and a new value of 0x08
            // give 0x10, so only the first branch runs.
            var changedBits = detailedArgs.OldValue ^ detailedArgs.NewValue;
            var changedRecordBit = (changedBits & 0x10) != 0;
            var changedLogBit = (changedBits & 0x8) != 0;
            // When both the 0x10 and 0x8 bits flip in one change, both branches run.
            if (changedRecordBit)
            {
                switch (args.PropertyName)
                {
                    case nameof(TelreRexDeny.Read):
                        _server.UpdateCanConnect();
                        break;
                    case nameof(TelreRexDeny.Write):
                        _server.UpdateCanSetup();
                        break;
                    case nameof(TelreRexDeny.Play):
                        _server.UpdateCanPlay();
                        break;
                    case nameof(TelreRexDeny.PTZ):
                        _server.UpdateCanControl();
                        break;
                }
            }
            if (changedLogBit)
            {
                // Read and Write both refresh the same log flag, Play refreshes the play-log flag,
                // and PTZ has no log update.
                switch (args.PropertyName)
                {
                    case nameof(TelreRexDeny.Read):
                    case nameof(TelreRexDeny.Write):
                        _server.UpdateCanReadLog();
                        break;
                    case nameof(TelreRexDeny.Play):
                        _server.UpdateCanPlayLog();
                        break;
                }
            }
        }

        void DenySoundOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // The switch runs once per audio item, so nothing is notified when there are no audio
            // items; the numbered and unnumbered variants of each right share one notification.
            foreach (var sound in _server.Audio)
            {
                switch (args.PropertyName)
                {
                    case nameof(TelreRexDeny.Read):
                    case nameof(TelreRexDeny.Read0):
                    case nameof(TelreRexDeny.Read1):
                    case nameof(TelreRexDeny.Read2):
                    case nameof(TelreRexDeny.Read3):
                        sound.CurrentUserAccessReadChanged();
                        break;
                    case nameof(TelreRexDeny.Write):
                    case nameof(TelreRexDeny.Write0):
                    case nameof(TelreRexDeny.Write1):
                    case nameof(TelreRexDeny.Write2):
                    case nameof(TelreRexDeny.Write3):
                        sound.CurrentUserAccessWriteChanged();
                        break;
                    case nameof(TelreRexDeny.PTZ0):
                    case nameof(TelreRexDeny.PTZ1):
                    case nameof(TelreRexDeny.PTZ2):
                    case nameof(TelreRexDeny.PTZ3):
                    case nameof(TelreRexDeny.PTZ):
                        sound.CurrentUserAccessPtzChanged();
                        break;
                    case nameof(TelreRexDeny.Play):
                    case nameof(TelreRexDeny.Play0):
                    case nameof(TelreRexDeny.Play1):
                    case nameof(TelreRexDeny.Play2):
                    case nameof(TelreRexDeny.Play3):
                        sound.CurrentUserAccessPlayerChanged();
                        break;
                }
            }
        }

        void DenyCameraOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Same property-to-notification mapping as DenySoundOnPropertyChanged, applied to each
            // channel instead of each audio item.
            foreach (var channel in _server.Channels)
            {
                switch (args.PropertyName)
                {
                    case nameof(TelreRexDeny.Read):
                    case nameof(TelreRexDeny.Read0):
                    case nameof(TelreRexDeny.Read1):
                    case nameof(TelreRexDeny.Read2):
                    case nameof(TelreRexDeny.Read3):
                        channel.CurrentUserAccessReadChanged();
                        break;
                    case nameof(TelreRexDeny.Write):
                    case nameof(TelreRexDeny.Write0):
                    case nameof(TelreRexDeny.Write1):
                    case nameof(TelreRexDeny.Write2):
                    case nameof(TelreRexDeny.Write3):
                        channel.CurrentUserAccessWriteChanged();
                        break;
                    case nameof(TelreRexDeny.PTZ0):
                    case nameof(TelreRexDeny.PTZ1):
                    case nameof(TelreRexDeny.PTZ2):
                    case nameof(TelreRexDeny.PTZ3):
                    case nameof(TelreRexDeny.PTZ):
                        channel.CurrentUserAccessPtzChanged();
                        break;
                    case nameof(TelreRexDeny.Play):
                    case nameof(TelreRexDeny.Play0):
                    case nameof(TelreRexDeny.Play1):
                    case nameof(TelreRexDeny.Play2):
                    case nameof(TelreRexDeny.Play3):
                        channel.CurrentUserAccessPlayerChanged();
                        break;
                }
            }
        }
    }
}
