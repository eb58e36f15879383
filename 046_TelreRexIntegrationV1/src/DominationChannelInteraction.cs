using System.Collections.Concurrent;
using System.Threading.Channels;
using TelreRex.Client.SDK;
using TelreRex.Play;
using TelreRex.Play.Video;
using TelreRex.UICommon;

namespace TelreRex.IntegrationV1;

/// <summary>
/// The live video of a channel, and its sound while asked for: frames go through the image queue,
/// whose backlog the time corrector reads, to Messages.
/// </summary>
public sealed class DominationChannelInteraction : IChannelInteraction
{
	private readonly DominationServerChannel _channel;
	private readonly RealtimeVideoSubscription _video;
	private readonly TelreRexImageQueue _imageQueue = new();
	private readonly ConcurrentQueue<ChannelMessage> _sounds = new();
	private readonly CatchingSynchronizer _realTimeSynchronizer;
	private readonly Lifetime _lifetime = new();
	private readonly Channel<ChannelMessage> _messages = System.Threading.Channels.Channel.CreateBounded<ChannelMessage>(
		new BoundedChannelOptions(1)
		{
			SingleReader = true, SingleWriter = true, AllowSynchronousContinuations = false,
			FullMode = BoundedChannelFullMode.Wait
		});
	private RealtimeAudioSubscription? _audio;

	public DominationChannelInteraction(DominationServerChannel channel)
	{
		_channel = channel ?? throw new ArgumentNullException(nameof(channel));
		_video = channel.Channel.Subscribe();
		_video.NewMedia += Video_NewMedia;
		_realTimeSynchronizer = new CatchingSynchronizer(new ClockBasedRealtimeSynchronizer(new MonotonicTimeProvider()),
			new ImageBlockTimeCorrector(_imageQueue));
	}

	public bool UseSubstream
	{
		get => _video.UseSubstream;
		set => _video.UseSubstream = value;
	}

	public bool UseOnlyKeyFrames
	{
		get => _video.Mode.IsKeyFramesOnly;
		set => _video.Mode = value ? VideoStreamMode.KeyFramesOnly : VideoStreamMode.AllFrames;
	}

	/// <summary>
	/// The channel's sound is subscribed while this is set.
	/// </summary>
	public bool IsRequestingAudio
	{
		get => _audio is not null;
		set
		{
			if (value == IsRequestingAudio)
				return;
			if (value)
			{
				_audio = _channel.Channel.SubscribeAudio();
				_audio.NewMedia += Audio_NewMedia;
				_ = _audio.ConnectAsync(_lifetime.Token);
			}
			else
			{
				CloseAudio();
			}
		}
	}

	public bool IsOnTimerDemand => _video.Mode.IsOnTimerDemand;

	public int FramePeriod => IsOnTimerDemand ? _video.Mode.TimerPeriodSeconds : 0;

	/// <summary>
	/// The server sends one frame every sec seconds instead of the stream.
	/// </summary>
	public void SetTimerDemand(int sec) => _video.Mode = VideoStreamMode.CreateOnTimerDemand(sec);

	public ITimeSynchronizer<IVideoMessage> TimeSynchronizer => _realTimeSynchronizer;

	public ChannelReader<ChannelMessage> Messages => _messages.Reader;

	public async Task<IConnectionReport> ConnectAsync(ChannelConnectionInfo connectionInfo, CancellationToken cancellationToken)
	{
		var factory = connectionInfo.ConnectionReportFactory;
		try
		{
			await _video.ConnectAsync(cancellationToken).ConfigureAwait(false);
			_ = Task.Run(() => PushMessagesAsync(_lifetime.Token), _lifetime.Token);
			return factory.CreateSuccess();
		}
		catch (OperationCanceledException)
		{
			return factory.CreateNotResponding();
		}
		catch (System.Net.Sockets.SocketException)
		{
			return factory.CreateUnavailable();
		}
		catch (ConnectionLimitException)
		{
			return factory.CreateConnectionLimit();
		}
		catch (Exception e)
		{
			return factory.CreateUnknownError(e);
		}
	}

	public bool IsMessageValid(ChannelMessage message) => true;

	private void Video_NewMedia(object? sender, MediaPacket packet)
	{
		if (packet is TelreRexImage image)
			_imageQueue.TryAdd(image.ToVideoMessage(_channel.Server.Marker));
	}

	private void Audio_NewMedia(object? sender, MediaPacket packet)
	{
		if (packet is TelreRexAudio audio)
			_sounds.Enqueue(audio.ToAudioMessage(_channel.Server.Marker));
	}

	/// <summary>
	/// Moves sound and frames into Messages until the interaction is disposed; the writer is
	/// completed then, so the reader sees the end.
	/// </summary>
	private async Task PushMessagesAsync(CancellationToken cancellationToken)
	{
		var writer = _messages.Writer;
		try
		{
			while (true)
			{
				var sent = false;
				while (_sounds.TryDequeue(out var sound))
				{
					await writer.WriteAsync(sound, cancellationToken).ConfigureAwait(false);
					sent = true;
				}

				if (_imageQueue.TryTake(out var image))
				{
					await writer.WriteAsync(image, cancellationToken).ConfigureAwait(false);
					sent = true;
				}

				if (!sent)
					await Task.Delay(1, cancellationToken).ConfigureAwait(false);
			}
		}
		catch (OperationCanceledException)
		{
		}
		finally
		{
			writer.Complete();
		}
	}

	private void CloseAudio()
	{
		var audio = _audio;
		_audio = null;
		if (audio is null)
			return;
		audio.NewMedia -= Audio_NewMedia;
		audio.Close();
	}

	public void Dispose()
	{
		_video.NewMedia -= Video_NewMedia;
		_video.Close();
		CloseAudio();
		_lifetime.Dispose();
		_imageQueue.Clear();
		while (Messages.TryRead(out _))
		{
		}

		TimeSynchronizer.Reset();
	}
}
