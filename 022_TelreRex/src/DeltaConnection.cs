/*
 * Keeps a media connection subscribed to the low-latency delta stream of its parent subscription's
 * channel, and forwards every message it receives to that subscription. ConnectAsync starts
 * watching the parent's property changes and Close stops watching. A subscribe request goes out
 * each time IsConnected turns true, and again whenever UseSubstream changes while connected.
 */
using TelreRex.Messaging;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex
{
    /// <summary>
    /// Представляет соединение для клиента, что запрашивает дельта-поток.
    /// </summary>
    internal class DeltaConnection : MediaConnection
    {
        /// <summary>
        /// Возвращает родительскую подписку.
        /// </summary>
        public RealtimeVideoSubscription ParentSubscription { get; }

        #region Constructor

        /// <summary>
        /// Инициализирует объект <see cref="DeltaConnection"/>.
        /// </summary>
        /// <param name="parentSubscription">Родительская подписка.</param>
        internal DeltaConnection(RealtimeVideoSubscription parentSubscription) : base(parentSubscription.Server)
        {
            ParentSubscription = parentSubscription;
        }

        #endregion

        /// <summary>
        /// Only a UseSubstream change triggers a resend, and only while connected. Before that, the
        /// switch to connected sends the current value anyway.
        /// </summary>
        private void ParentSubscription_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ParentSubscription.UseSubstream) && IsConnected)
            {
                Subscribe();
            }
        }

        internal override void OnNewMessage(TelreRexMessage message)
        {
            ParentSubscription.OnNewDeltaMessage(message);
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // This runs on every switch to connected, so a reconnect sends the subscription again.
            if (propertyName == nameof(IsConnected) && IsConnected)
            {
                Subscribe();
            }
        }

        public override Task ConnectAsync(CancellationToken cancellationToken)
        {
            // Each ConnectAsync adds one handler and each Close removes one, so the two calls are
            // expected in pairs.
            ParentSubscription.PropertyChanged += ParentSubscription_PropertyChanged;
            return base.ConnectAsync(cancellationToken);
        }

        protected override void Close(CloseReason reason, Exception exception)
        {
            ParentSubscription.PropertyChanged -= ParentSubscription_PropertyChanged;
            base.Close(reason, exception);
        }

        private void Subscribe()
        {
            // UseSubstream and Mode are read when the request is built, so each send carries the
            // parent's current values.
            var command = new SubscribeLowLatencyMainstreamVideoCommand(ParentSubscription.ParentChannel.ChannelID)
            {
                EnableSubstream = ParentSubscription.UseSubstream,
                Mode = ParentSubscription.Mode
            };

            SendRequest(command);
        }
    }
}
