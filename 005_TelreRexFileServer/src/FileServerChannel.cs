/*
 * Plays a video file as a live camera feed. FileServerChannel is the single channel of a file
 * server; its name is the file path, and every operation except realtime video throws
 * NotSupportedException. CreateRealtimeSubscription builds a FileServerChannelInteraction. That
 * object opens the file in a MediaExtractor, and ConnectAsync starts a background loop. The loop
 * turns each packet into a VideoMessage and queues it on a bounded channel that the consumer
 * drains through Messages. When reading fails, the extractor seeks back to the start, so playback
 * repeats. Dispose stops the loop before it disposes the extractor.
 */
using System.Diagnostics;
using System.Threading.Channels;

using TelreRex.Client.SDK;
using TelreRex.Codec;
using TelreRex.Play;
using TelreRex.Play.Libav;
using TelreRex.Play.Video;
using TelreRex.UICommon;

namespace TelreRex.FileServer;

public sealed class FileServerChannel : NotifyObject, IServerChannel
{
	public bool IsEnabled { get; } = true;

	public Marker Marker { get; }

	public Marker UniqueMarker { get; }

	public string Name { get; }

	public Hierarchy Hierarchy { get; }

	public int ChannelID { get; }

	public bool IsNoSignal { get; }

	public bool HasSubstream { get; }

	public bool HasAlarm { get; }

	public bool HasAudio { get; }

	public bool IsAdam => false;

	public RotationMode RotationMode { get; }

	public bool CanControlCamera { get; }

	public bool CanReadArchive { get; }

	public bool CanSetup { get; }

	public bool CanRealtimeVideo { get; } = true;

	public bool CanRealtimeAudio { get; }

	public bool CanReadAudioArchive { get; }

	public bool CanReadLog { get; }

	public bool IsPtz { get; }

	public bool IsAudioTransmitter { get; }

	public IServer Server { get; }

	public ICameraGpio Gpio { get; } = new CameraGpioStub();

	public FileServerChannel(string name, IServer server)
	{
		Name = name ?? throw new ArgumentNullException(nameof(name));
		Server = server ?? throw new ArgumentNullException(nameof(server));
		Hierarchy = Hierarchy.FromRoot("FileServer");
		// The marker is built from the file path, with port 0, under the plug-in's scheme.
		Marker = Marker.ForServer(FileServerPlugin.SchemeName, Name, 0);
		UniqueMarker = Marker;
	}

	public IChannelInteraction CreateRealtimeSubscription() =>
			new FileServerChannelInteraction(Name, ChannelID);

	public IRecordingSession StartRecordingSession() => throw new NotSupportedException();

	public IEventDistributor GetEventDistributor() => throw new NotSupportedException();

	public IPtzSession StartPtzSession(Action<string> trace) => throw new NotSupportedException();

	IChannelRecordingModeManager IServerChannel.CreateRecordingModeManager(Action<string> log) => throw new NotSupportedException();

	public IChannelAppearanceManager CreateChannelAppearanceManager(Action<string> log) => throw new NotSupportedException();

	public void Dispose()
	{
	}
}

public sealed class FileServerChannelInteraction : IChannelInteraction
{
	private readonly Lifetime _lifetime = new();
	/// <summary>
	/// At most 25 messages wait in the queue. With FullMode.Wait, the reading loop pauses when the
	/// queue is full, so file reading is paced by the consumer.
	/// </summary>
	private readonly Channel<ChannelMessage> _messages = Channel.CreateBounded<ChannelMessage>(new BoundedChannelOptions(25)
	{
		SingleReader = true,
		SingleWriter = true,
		AllowSynchronousContinuations = false,
		FullMode = BoundedChannelFullMode.Wait,
	});
	private readonly MediaExtractor _fileExtractor;
	/// <summary>
	/// This starts as a completed task, so Close can wait on it safely even if ConnectAsync never
	/// ran.
	/// </summary>
	private Task _reading = Task.CompletedTask;

	public int ChannelID { get; }

	public Marker Marker { get; }

	public ITimeSynchronizer<IVideoMessage> TimeSynchronizer { get; } = new FixedTimeSynchronizer<IVideoMessage>(TimeSpan.Zero);

	public double FPS { get; }

	public bool UseSubstream { get; set; }

	bool IChannelInteraction.UseOnlyKeyFrames { get; set; }

	public bool IsRequestingAudio { get; set; }

	public bool IsOnTimerDemand { get; }

	public int FramePeriod { get; }

	public void SetTimerDemand(int sec) => throw new NotSupportedException();

	public ChannelReader<ChannelMessage> Messages => _messages.Reader;

	public FileServerChannelInteraction(string filename, int channelID)
	{
		ChannelID = channelID;
		_fileExtractor = new MediaExtractor(filename);
		Marker = Marker.ForServer(FileServerPlugin.SchemeName, filename, 0);
		// FPS is read once from the file, when the object is built.
		FPS = _fileExtractor.GetFps();
	}

	public async Task<IConnectionReport> ConnectAsync(ChannelConnectionInfo info, CancellationToken cancellationToken)
	{
		// The loop runs on the thread pool under the lifetime's token, not under the caller's
		// token, so it keeps running after ConnectAsync returns.
		_reading = Task.Run(() => ReadFileAsync(_lifetime.Token), _lifetime.Token);
		// The short delay lets a cancelled connect surface as an exception. Otherwise success is
		// reported without waiting for the first frame.
		await Task.Delay(1, cancellationToken).ConfigureAwait(false);
		return info.ConnectionReportFactory.CreateSuccess();
	}

	/// <summary>
	/// The loop has no normal exit. It ends only through an exception, such as cancellation in
	/// WriteAsync or a second failure in GetNextPacket. The finally block then completes the
	/// writer, so the reader sees the end of the stream.
	/// </summary>
	private async Task ReadFileAsync(CancellationToken cancellationToken)
	{
		var writer = _messages.Writer;
		try
		{
			while (true)
			{
				var message = GetNext();
				await writer.WriteAsync(message, cancellationToken).ConfigureAwait(false);
			}
		}
		finally
		{
			writer.Complete();
		}
	}

	public bool IsMessageValid(ChannelMessage message)
	{
		return true;
	}

	private VideoMessage GetNext()
	{
		var next = GetNextPacket();
		// The timestamp is today's midnight plus Pts read as milliseconds. For example, Pts 1500
		// gives 00:00:01.5 today. Every message is marked as a key frame with index and sequence
		// 0.
		return new VideoMessage
		{
			Timestamp = DateTime.Today.AddMilliseconds(next.Pts),
			Data = FrameDataFactory.FromBytes(next.Data),
			ImageCodecType = CodecTypeHelper.GetCodecType(next.Codec),
			DecoderParameters = next.DecoderParameters,
			ChannelID = ChannelID,
			Server = Marker,
			IsInvertedColors = false,
			IsSubstream = false,
			IsKeyFrame = true,
			KeyFrameIdx = 0,
			SequenceID = 0
		};
	}

	private FileMediaPacket GetNextPacket()
	{
		try
		{
			return _fileExtractor.NextFrame();
		}
		catch (Exception)
		{
			// Any exception from NextFrame rewinds to the start and tries once more. If that read
			// also throws, the exception ends the reading loop.
			_fileExtractor.Seek(0);
			return _fileExtractor.NextFrame();
		}
	}

	public void Dispose()
	{
		Close();
	}

	private void Close()
	{
		// The lifetime is disposed first, and the reading loop awaited, so that it stops before the
		// extractor goes away.
		_lifetime.Dispose();
		try
		{
			// Wait throws AggregateException when the loop was cancelled or faulted. That is the
			// expected way it ends, so the exception is ignored.
			_reading.Wait();
		}
		catch (AggregateException)
		{
		}
		try
		{
			_fileExtractor.Dispose();
		}
		catch (Exception e)
		{
			// Errors while disposing the extractor are only traced, so Dispose does not throw.
			Trace.WriteLine(e);
		}
	}
}
