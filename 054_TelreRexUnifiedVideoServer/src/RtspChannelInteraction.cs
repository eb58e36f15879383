/*
 * Feeds one unified channel from an RTSP stream. The RTSP client raises frames, FrameReceived
 * turns video frames into VideoMessages in an image queue, and a background pump moves them into a
 * one-slot channel that the player reads through Messages. The same queue drives the time
 * corrector inside the synchronizer. ConnectAsync starts the pump, connects, then subscribes and
 * starts receiving, all on one lifetime token. A faulted receive or Dispose disposes that
 * lifetime, and Dispose also empties the queue and channel and resets the synchronizer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

using TelreRex.Client.SDK;
using TelreRex.Play;
using TelreRex.Play.Decoding;
using TelreRex.Play.Rendering;
using TelreRex.Play.Video;
using TelreRex.UICommon;
using TelreRex.UnifiedVideoServer.Rtsp;

using RtspClientSharp;
using RtspClientSharp.RawFrames;
using RtspClientSharp.RawFrames.Video;
using RtspClientSharp.Rtsp;

namespace TelreRex.UnifiedVideoServer;

// 022's TelreRex.ImageCodecType would be found first, in the enclosing namespace TelreRex.
using ImageCodecType = TelreRex.Play.Decoding.ImageCodecType;

/// <summary>
/// Tells the generic queue where a VideoMessage keeps its timestamp, key-frame flag and key-frame
/// number.
/// </summary>
class TelreRexImageQueue : ImageQueue<VideoMessage>
{
	protected override DateTime Timestamp(VideoMessage image)
	{
		return image.Timestamp;
	}

	protected override bool IsKeyFrame(VideoMessage image)
	{
		return image.IsKeyFrame;
	}

	protected override int GetKeyIndex(VideoMessage image)
	{
		return image.KeyFrameIdx;
	}
}

public class RtspChannelInteraction : IChannelInteraction
{
	private readonly TelreRexImageQueue _imageQueue = new();
	private readonly CatchingSynchronizer _realTimeSynchronizer;
	private readonly Lifetime _lifetime = new();
	/// <summary>
	/// With capacity 1 and Wait, WriteAsync waits until the reader takes the previous message, so
	/// any backlog stays in the image queue.
	/// </summary>
	private readonly Channel<ChannelMessage> _messages = System.Threading.Channels.Channel.CreateBounded<ChannelMessage>(new BoundedChannelOptions(1)
	{
		SingleReader = true,
		SingleWriter = true,
		AllowSynchronousContinuations = false,
		FullMode = BoundedChannelFullMode.Wait
	});

	private RtspClient _rtspClient;
	/// <summary>
	/// Per instance, so key-frame numbering belongs to this channel and is reset to zero by each
	/// successful connect.
	/// </summary>
	private int _keyFrameIndex;

	public UnifiedChannel Channel { get; }
	public bool UseSubstream { get; set; }
	public bool UseOnlyKeyFrames { get; set; }

	public bool IsRequestingAudio { get; set; }

	public bool IsOnTimerDemand => false;
	public int FramePeriod => 0;

	public ITimeSynchronizer<IVideoMessage> TimeSynchronizer => _realTimeSynchronizer;
	public ChannelReader<ChannelMessage> Messages => _messages.Reader;


	public RtspChannelInteraction(UnifiedChannel unifiedChannel, Uri rtspUri, ClockBasedRealtimeSynchronizer realTimeSynchronizer)
	{
		ArgumentNullException.ThrowIfNull(unifiedChannel);
		Channel = unifiedChannel;
		ArgumentNullException.ThrowIfNull(realTimeSynchronizer);
		_realTimeSynchronizer = new CatchingSynchronizer(realTimeSynchronizer, CreateTimeCorrector());
		ConnectionParameters rtspConnectionParameters = new(rtspUri);
		_rtspClient = new RtspClient(rtspConnectionParameters);
	}

	public async Task<IConnectionReport> ConnectAsync(ChannelConnectionInfo connectionInfo, CancellationToken cancellationToken)
	{
		try
		{
			var requestParams = new RtspRequestParams
			{
				InitialTimestamp = DateTime.Now,
				IsSetTimestampInClock = false,
				Token = _lifetime.Token
			};
			// The pump starts before connecting and runs on the lifetime token, not the caller's.
			_ = Task.Run(() => PushMessagesAsync(_lifetime.Token), _lifetime.Token).GetAwaiter();
			await _rtspClient.ConnectAsync(requestParams);
			_keyFrameIndex = 0;
			_rtspClient.FrameReceived += FrameReceived;
			// A lost stream ends the messages, which the player takes for a lost connection.
			_ = Task.Run(() => _rtspClient.ReceiveAsync(_lifetime.Token), cancellationToken)
				.ContinueWith(t =>
				{
					// Runs only when ReceiveAsync faults; a normal end or cancellation leaves the
					// lifetime alone.
					Console.WriteLine(t.Exception);
					OnDisconnected();
				}, TaskContinuationOptions.OnlyOnFaulted);
			return new SuccessRtspConnectReport();
		}
		catch (Exception ex)
		{
			Console.WriteLine(ex);
			// Any exception while connecting is reported as a permanent error instead of being
			// thrown.
			return new ErrorRtspConnectReport();
		}
	}

	private void FrameReceived(object? sender, RawFrame frame)
	{
		// Non-video frames are dropped, and TryAdd's result is ignored.
		if (frame is RawVideoFrame videoFrame)
			_imageQueue.TryAdd(GetVideoMessage(videoFrame, Channel));
	}

	public void SetTimerDemand(int sec)
	{
	}

	public bool IsMessageValid(ChannelMessage message)
	{
		return true;
	}

	public void Dispose()
	{
		// Unsubscribing first keeps new frames from refilling the queue after it is cleared below.
		_rtspClient.FrameReceived -= FrameReceived;
		_rtspClient.Dispose();
		OnDisconnected();

		// очищаем буфер изображений
		_imageQueue.Clear();
		// Drains any message still held in the one-slot channel.
		while (Messages.TryRead(out _))
		{
		}

		TimeSynchronizer.Reset();
	}

	void OnDisconnected()
	{
		_lifetime.Dispose();
	}

	private ITimeCorrector CreateTimeCorrector()
	{
		return new NoDelayTimeCorrector(_imageQueue);
	}

	private bool TryGetNextMessage(out ChannelMessage? message)
	{
		if (_imageQueue.TryTake(out var nextImage))
		{
			message = nextImage;
			return true;
		}

		message = null;
		return false;
	}

	private async Task PushMessagesAsync(CancellationToken cancellationToken)
	{
		var writer = _messages.Writer;
		try
		{
			while (true)
			{
				// When the queue is empty, the loop polls every millisecond until an exception,
				// such as cancellation, ends it.
				if (TryGetNextMessage(out var message) && message != null)
				{
					await writer.WriteAsync(message, cancellationToken).ConfigureAwait(false);
				}
				else
				{
					await Task.Delay(1, cancellationToken).ConfigureAwait(false);
				}
			}
		}
		finally
		{
			// Completing in finally ends Messages however the loop stops.
			writer.Complete();
		}
	}


	private VideoMessage GetVideoMessage(RawVideoFrame frame, IServerChannel channel)
	{
		var isKeyFrame = IsKeyFrame(frame);
		if (isKeyFrame)
			_keyFrameIndex++;
		var preparedFrame = FramePreparer.Make(frame);
		return new VideoMessage
		{
			ChannelID = channel.ChannelID,
			Server = channel.Server.Marker,

			IsKeyFrame = isKeyFrame,
			KeyFrameIdx = _keyFrameIndex,

			IsInvertedColors = false,

			Timestamp = frame.Timestamp,
			Data = FrameDataFactory.FromBytes(preparedFrame),
			ImageCodecType = GetCodecType(frame),
		};
	}


	/// <summary>
	/// Covers the same three frame types as FramePreparer; any other throws.
	/// </summary>
	private static ImageCodecType GetCodecType(RawFrame frame)
	{
		return frame switch
		{
			RawH264Frame => ImageCodecType.H264,
			RawH265Frame => ImageCodecType.H265,
			RawJpegFrame => ImageCodecType.Jpeg,
			_ => throw new ArgumentOutOfRangeException()
		};
	}

	/// <summary>
	/// Every JPEG frame counts as a key frame; for H.264 and H.265 only I-frames do.
	/// </summary>
	private static bool IsKeyFrame(RawFrame frame)
	{
		return frame switch
		{
			RawH265IFrame => true, //H265 IFrame
			RawH264IFrame => true,
			RawJpegFrame => true,
			_ => false
		};
	}
}
