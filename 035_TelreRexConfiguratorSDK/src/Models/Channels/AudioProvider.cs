/*
 * Turns a realtime audio subscription into a stream of AudioMessage events. The constructor hooks
 * the subscription's media and disconnect events. Each audio packet is wrapped by
 * AudioMessage.CreateFrom and raised through NewAudioPacket. Dispose unhooks and closes the
 * subscription. SubscribeAsync opens the channel's audio subscription and awaits its connection
 * before wrapping it.
 */
using TelreRex.Play.Audio;
using TelreRex.Play.Video;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Configurator.SDK.Models.Channels
{
	public class AudioProvider : IAudioProvider, IDisposable
	{
        public event EventHandler<IAudioMessage>? NewAudioPacket;

		private readonly RealtimeAudioSubscription _subscription;

		public bool IsRequestingAudio { get; set; }

		public DateTime LastVideoFrameTimestamp { get; set; }

		public IPlayStateProvider? Synchronizer { get; set; }

		public bool IsFrameValid(IAudioMessage audioFrame)
		{
			return true;
		}

		public AudioPipelineBase CreatePipeline()
		{
			throw new NotImplementedException();
		}

		public AudioProvider(RealtimeAudioSubscription subscription)
		{
			_subscription = subscription;

			_subscription.Disconnected += SubscriptionOnDisconnected;
			_subscription.NewMedia += SubscriptionOnNewMedia;
		}

		public static async Task<AudioProvider?>
			SubscribeAsync(TelreRexChannel channel, CancellationToken cancellationToken)
		{
			var subscription = channel.SubscribeAudio();

			await subscription.ConnectAsync(cancellationToken);

			return new AudioProvider(subscription);
		}


		/// <summary>
		/// Handlers are removed before Close so no packet is forwarded while the subscription shuts
		/// down.
		/// </summary>
		public void Dispose()
		{
			_subscription.NewMedia -= SubscriptionOnNewMedia;
			_subscription.Disconnected -= SubscriptionOnDisconnected;

			_subscription.Close();
		}

		/// <summary>
		/// Packets other than TelreRexAudio are dropped; NewAudioPacket is raised on whatever
		/// thread the subscription raises NewMedia on.
		/// </summary>
		private void SubscriptionOnNewMedia(object? sender, MediaPacket e)
		{
			if (e is not TelreRexAudio audio)
				return;

            NewAudioPacket?.Invoke(this, AudioMessage.CreateFrom(audio));
		}

		private void SubscriptionOnDisconnected(object? sender, DisconnectedEventArgs e)
		{
		}
	}
}
