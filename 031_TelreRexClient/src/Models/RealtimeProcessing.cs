/*
 * Drives live video for one server channel. The video pipeline pulls frames through
 * GetNextFrameAsync, which reads the subscription's message queue, returns video messages and
 * forwards audio packets to a RealtimeAudioProvider. Each message read re-applies the render
 * targets' stream preferences to the subscription. When the queue ends, Disconnected is raised,
 * and RealtimeVideoProcessingBase uses that event to schedule a reconnect.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Catel.IoC;
using TelreRex.Play;
using TelreRex.Client.SDK;
using TelreRex.Play.Audio;
using TelreRex.Play.Libav;
using TelreRex.Play.Rendering;
using TelreRex.Play.Video;
using TelreRex.UICommon;

namespace TelreRex.Client.Models;

public class RealtimeProcessing : IVideoProcessing, IRawFrameSource, IDisposableAsync
{
	public RealtimeProcessing(IChannelInteraction subscription, IServerChannel channel)
	{
		Subscription = subscription ?? throw new ArgumentNullException(nameof(subscription));
		Channel = channel ?? throw new ArgumentNullException(nameof(channel));
		RenderTargets = new CompositeRenderTarget<BitmapSource>();
		_audioProvider = new RealtimeAudioProvider(subscription);

		// The renderer and decoder come from the Catel dependency resolver, and frame timing uses
		// a monotonic clock.
		var dependencyResolver = this.GetDependencyResolver();
		VideoPipeline = new RealtimeVideoPipeline<BitmapSource, Bgra>(this,
			new ClockBasedRealtimeSynchronizer(new MonotonicTimeProvider()),
			dependencyResolver.Resolve<IFrameRenderer<BitmapSource>>(),
			dependencyResolver.Resolve<IDecoderService<Bgra>>());
	}

	public event EventHandler Disconnected;

	/// <summary>
	/// Does nothing while IsPlaying is true.
	/// </summary>
	public void Start()
	{
		CheckDisposed();

		if (IsPlaying)
		{
			return;
		}

		IsPlaying = true;

		VideoPipeline.Start(RenderTargets);
	}

	/// <summary>
	/// The finally block runs as soon as StopAsync hands back its task, not when the stop
	/// completes. So the subscription is disposed and the targets are cleared while the pipeline
	/// may still be stopping. A synchronous exception from StopAsync is swallowed, and a completed
	/// task is returned.
	/// </summary>
	public Task DisposeAsync()
	{
		if (_isDisposed)
		{
			return Task.CompletedTask;
		}

		_isDisposed = true;

		try
		{
			return VideoPipeline.StopAsync();
		}
		catch (Exception)
		{
			// ignored
		}
		finally
		{
			Subscription.Dispose();
			RenderTargets.Clear();
			IsPlaying = false;
		}

		return Task.CompletedTask;
	}

	public void Suspend()
	{
		CheckDisposed();

		VideoPipeline.Suspend();
		IsPlaying = false;
	}

	public void Unsuspend()
	{
		CheckDisposed();

		VideoPipeline.Unsuspend();
		IsPlaying = true;
	}

	public async Task<IVideoMessage> GetNextFrameAsync(CancellationToken cancellationToken)
	{
		var channel = Subscription.Messages;

		while (true)
		{
			while (channel.TryRead(out var message))
			{
				// Every message, audio included, clears the disconnected state and updates the
				// audio provider's timestamp before the type switch.
				IsDisconnected = false;
				_audioProvider.LastVideoFrameTimestamp = message.Timestamp;
				SetupStream();

				cancellationToken.ThrowIfCancellationRequested();

				switch (message)
				{
					case VideoMessage videoMessage:

						return videoMessage;

					case AudioMessage audioMessage:

						_audioProvider.NewPacket(audioMessage);

						break;
				}
			}

			// False means the queue has completed. Disconnected is then raised only on the first
			// such end after a message, and the read ends with OperationCanceledException.
			if (await channel.WaitToReadAsync(cancellationToken).ConfigureAwait(false))
			{
				continue;
			}

			if (!IsDisconnected)
			{
				IsDisconnected = true;
				Disconnected?.Invoke(this, EventArgs.Empty);
			}

			throw new OperationCanceledException("No more frames!");
		}
	}

	public IAudioProvider AudioProvider => _audioProvider;

	public Snapshot<BitmapSource> GetSnapshot()
	{
		var snapshot = VideoPipeline.CreateVideoSnapshot(RenderTargets);

		if (snapshot == null)
		{
			return null;
		}

		// For example, a rotation mode of 90 degrees wraps the image in a TransformedBitmap
		// rotated by 90, while zero returns the snapshot unchanged.
		double requiredAngle = RenderTargets.RotationMode.ToDegrees();

		if (Math.Abs(requiredAngle) > double.Epsilon)
		{
			var rotatedBitmapSource = new TransformedBitmap(snapshot.Image, new RotateTransform(requiredAngle));

			return new Snapshot<BitmapSource>(snapshot.VideoMessage, rotatedBitmapSource);
		}

		return snapshot;
	}

	public CompositeRenderTarget<BitmapSource> RenderTargets { get; }

	public IServerChannel Channel { get; }
	private IChannelInteraction Subscription { get; }
	private RealtimeVideoPipeline<BitmapSource, Bgra> VideoPipeline { get; }
	private readonly RealtimeAudioProvider _audioProvider;
	public bool IsDisconnected { get; private set; }

	private void CheckDisposed()
	{
	}

	public bool IsPlaying { get; private set; }

	public bool IsFrameActual(IChannelMessage frame)
	{
		return Subscription.IsMessageValid((ChannelMessage)frame);
	}

	/// <summary>
	/// In seconds-per-frame mode, the timer demand is sent only when the period differs and is
	/// positive. For example, Seconds 5 against a FramePeriod of 1 calls SetTimerDemand(5), while 0
	/// is ignored. The key-frame flag is set only in the other modes.
	/// </summary>
	private void SetupStream()
	{
		Subscription.UseSubstream = RenderTargets.IsSubstreamDesired;

		if (RenderTargets.FrameRateMode is SecondsPerFrameMode ratioFrameRateMode)
		{
			if (Subscription.FramePeriod != ratioFrameRateMode.Seconds && ratioFrameRateMode.Seconds > 0)
			{
				Subscription.SetTimerDemand(ratioFrameRateMode.Seconds);
			}
		}
		else
		{
			Subscription.UseOnlyKeyFrames = RenderTargets.IsKeyFramesDesired;
		}
	}

	private volatile bool _isDisposed;

	FrameSourceStatistic IRawFrameSource.Statistic { get; }
}
