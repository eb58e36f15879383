/*
 * Realtime audio feed for one channel, built on the shared MediaConnection. Once the base
 * connection completes, it subscribes to the channel's audio. It watches ResourceSignal messages
 * and exposes whether the audio resource was removed through IsDisabled, which raises change
 * notifications via SetProperty.
 */
using JetBrains.Annotations;

namespace TelreRex
{
    public class RealtimeAudioSubscription : MediaConnection
    {
        public TelreRexChannel ParentChannel { get; }

        private bool _isDisabled;
        public bool IsDisabled
        {
            get => _isDisabled;
            private set => SetProperty(ref _isDisabled, value);
        }

        public RealtimeAudioSubscription([NotNull] TelreRexChannel parentChannel)
            :base(parentChannel.Server)
        {
            ParentChannel = parentChannel ?? throw new System.ArgumentNullException(nameof(parentChannel));
        }

        public override async System.Threading.Tasks.Task ConnectAsync(System.Threading.CancellationToken cancellationToken)
        {
            await base.ConnectAsync(cancellationToken).ConfigureAwait(false);
            
            // Sent only after the base connect has finished, so the request goes over an
            // established connection.
            SendRequest(new Messaging.SubscribeAudioCommand(ParentChannel.ChannelID));
        }
        
        internal override void OnNewMessage(TelreRexMessage message)
        {
            if (message is ResourceSignal signal)
            {
                IsDisabled = signal.IsRemoved;
            }
            
            // ResourceSignal messages are still passed to the base handler after IsDisabled is
            // updated.
            base.OnNewMessage(message);
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName != nameof(IsConnected)) return;
            
            var currentIsConnected = this.IsConnected;

        }
    }
}
