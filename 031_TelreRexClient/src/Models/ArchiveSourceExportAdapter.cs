/*
 * Turns archive playback of one channel into a stream of export messages. Start connects the
 * archive source, launches a background loop, and then enables the channel and starts playback.
 * The loop takes each frame, copies its native data into a new export message, renumbers video key
 * and delta frames, and writes the result into a bounded channel that VideoStream exposes. The
 * loop stops when the caller's token or _lifetimeToken is cancelled. _lifetimeToken is cancelled
 * by the archive's end-of-recording or disconnect events, by a conversion failure or by Dispose.
 */
using System;
using System.Buffers;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.Codec;
using TelreRex.Export;
using TelreRex.Play;
using TelreRex.Play.Decoding;
using TelreRex.Play.Video;

namespace TelreRex.Client.Models
{
	// The player's codec names, not the server protocol's ones of namespace TelreRex.
	using AudioCodecType = TelreRex.Play.Decoding.AudioCodecType;
	using ImageCodecType = TelreRex.Play.Decoding.ImageCodecType;

	public class ArchiveSourceExportAdapter : IExportSource, IDisposable
	{
		/// <summary>
		/// Subscriptions go straight to the archive source, so handlers are stored there rather
		/// than on this adapter.
		/// </summary>
		public event EventHandler EndOfRecording
		{
			add
			{
				_archiveVideoSource.EndOfRecording += value;
			}
			remove
			{
				_archiveVideoSource.EndOfRecording -= value;
			}
		}

		public event EventHandler Disconnected
		{
			add
			{
				_archiveVideoSource.Disconnected += value;
			}
			remove
			{
				_archiveVideoSource.Disconnected -= value;
			}
		}

		/// <summary>
		/// Despite its name it carries audio, video and analytics messages. Dispose completes it
		/// normally, and a loop failure completes it with that exception.
		/// </summary>
		public ChannelReader<IExportMessage> VideoStream => _messages.Reader;

		public string ServerName { get; }

		public string ChannelName { get; }

		private ChannelWriter<IExportMessage> MessagesWriter => _messages.Writer;

		/// <summary>
		/// Capacity 5 with Wait means that once the reader is five messages behind, the loop's
		/// WriteAsync waits, so frames are taken from the archive only as fast as the export
		/// consumes them. Messages are written only by the loop, which matches SingleWriter.
		/// </summary>
		private readonly Channel<IExportMessage> _messages = Channel.CreateBounded<IExportMessage>(new BoundedChannelOptions(5){
			FullMode = BoundedChannelFullMode.Wait,
			SingleReader = false,
			SingleWriter = true,
			AllowSynchronousContinuations = false});

		/// <summary>
		/// Cancelled by archive end or disconnect, by a loop failure and by Dispose, and linked
		/// into the loop's token in Start.
		/// </summary>
		private readonly CancellationTokenSource _lifetimeToken = new CancellationTokenSource();

		private readonly IArchiveInteraction _archiveVideoSource;
		private readonly int _channelId;

		/// <summary>
		/// Counts video frames seen since the last key frame; it is read and written only by
		/// CorrectMessage on the loop.
		/// </summary>
		private int         _lastDeltaIndex = 0;
		/// <summary>
		/// Null until Start runs, hence the null-conditional calls in Dispose.
		/// </summary>
		private CancellationTokenSource _processTokenSource;

		public ArchiveSourceExportAdapter(IArchiveInteraction archiveVideoSource, int channelId, string channelName, string serverName)
		{
			_archiveVideoSource = archiveVideoSource ?? throw new ArgumentNullException(nameof(archiveVideoSource));
			_channelId = channelId;
			ServerName = serverName;
			ChannelName = channelName;
			_archiveVideoSource.EndOfRecording += HandleArchiveEvent;
			_archiveVideoSource.Disconnected   += HandleArchiveEvent;
		}

		private void HandleArchiveEvent(object sender, EventArgs e)
		{
			_lifetimeToken.Cancel();
		}

		/// <summary>
		/// Connects, starts the loop, then subscribes, so the loop is already taking frames when
		/// playback begins. The returned task ends when the subscription calls finish, not when the
		/// export does. A second call would start a second loop writing to the same channel.
		/// </summary>
		public async Task Start(DateTime startTime, bool playAudio, bool playAnalytics, CancellationToken cancellationToken)
		{
			await ServerConnect(cancellationToken).ConfigureAwait(false);

			_processTokenSource = CancellationTokenSource.CreateLinkedTokenSource(_lifetimeToken.Token, cancellationToken);
			// The task is not awaited, and if the linked token is already cancelled, Task.Run
			// never starts the loop.
			_ = Task.Run(() => ProcessMessages(_processTokenSource.Token), _processTokenSource.Token).GetAwaiter();

			await StartSubscription(startTime, playAudio, playAnalytics, _processTokenSource.Token).ConfigureAwait(false);
		}

		private async Task<bool> ServerConnect(CancellationToken cancellationToken)
		{
			var connectionInfo = new ArchiveConnectionInfo(ConnectionReportFactory.Instance);
			var connectResult = await _archiveVideoSource.ConnectAsync(connectionInfo, cancellationToken).ConfigureAwait(false);

			return connectResult.IsSuccess;
		}

		private async Task StartSubscription(DateTime startTime, bool playAudio, bool playAnalytics, CancellationToken cancellationToken)
		{
			// Playback is requested last, after the channel is enabled and its audio and analytics
			// modes are set.
			await _archiveVideoSource.EnableChannelAsync(_channelId, cancellationToken).ConfigureAwait(false);
			await _archiveVideoSource.SetAudioModeAsync(_channelId, playAudio, cancellationToken).ConfigureAwait(false);
			await _archiveVideoSource.SetAnalyticsPlayModeAsync(_channelId, playAnalytics, cancellationToken).ConfigureAwait(false);
			await _archiveVideoSource.PlayFromPositionAsync(startTime, cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// The peek waits up to one second. On timeout the message is null, ConvertMessage returns
		/// null for it, and the loop goes round to recheck the token. A cancelled wait or write
		/// throws OperationCanceledException, which is swallowed so the while condition ends the
		/// loop.
		/// </summary>
		private async Task ProcessMessages(CancellationToken cancellationToken)
		{
			while (!cancellationToken.IsCancellationRequested)
			{
				try
				{
					// The channel's next message, waited for up to a second at a time.
					var message = await _archiveVideoSource.TryPeekFrameAsync(_channelId, TimeSpan.FromSeconds(1), cancellationToken).ConfigureAwait(false) is null
						? null : await _archiveVideoSource.TryTakeFrameAsync(_channelId, cancellationToken).ConfigureAwait(false);
					// Audio is written here, once; the other messages are converted and corrected below.
					if (message is IAudioMessage audioMessage)
					{
						// Audio skips CorrectMessage, whose renumbering applies only to video and
						// analytics.
						await MessagesWriter.WriteAsync(ConvertMessage(audioMessage), cancellationToken).ConfigureAwait(false);
						continue;
					}

					var exportMessage = ConvertMessage(message);
					if (exportMessage == null)
						continue;

					CorrectMessage (exportMessage);
					await MessagesWriter.WriteAsync(exportMessage, cancellationToken).ConfigureAwait(false);
				}
				catch (OperationCanceledException)
				{
				}
				catch (Exception exception)
				{
					// The reader learns of the failure instead of waiting for messages that never come.
					MessagesWriter.TryComplete(exception);
					// Cancelling the lifetime source also cancels the linked token the while
					// condition checks; without it the loop would keep running against a completed
					// writer.
					_lifetimeToken.Cancel();
				}
			}
		}

		/// <summary>
		/// For frames K, D, D, K the counter goes to 1 and resets to 0 on each K, so
		/// DeltaFrameIndex reads 0, 1, 2, 0, and each key frame's KeyFrameIdx becomes the source
		/// value plus one. Delta frames before the first key frame count up from 1. Analytics
		/// messages only get KeyFrameIdx plus one and keep the source's DeltaFrameIndex.
		/// </summary>
		private void CorrectMessage(IExportMessage convertedMessage)
		{
			if (convertedMessage is IExportVideoMessage videoMessage)
			{
				_lastDeltaIndex++;

				//The beginning of the delta frame cycle
				if (videoMessage.IsKeyFrame)
				{
					_lastDeltaIndex = 0;
					videoMessage.KeyFrameIdx++;
				}
				videoMessage.DeltaFrameIndex = _lastDeltaIndex;
			}
			
			if (convertedMessage is IExportVideoAnalyticsMessage analyticsMessage)
			{
				analyticsMessage.KeyFrameIdx++;
			}
		}

		/// <summary>
		/// Patterns are checked in order, and any other message type, or null after a peek timeout,
		/// yields null.
		/// </summary>
		private static IExportMessage ConvertMessage(IChannelMessage channelMessage)
		{
			return channelMessage switch
			{
				IVideoMessage      videoMessage     => ConvertVideo(videoMessage),
				IAudioMessage      audioMessage     => ConvertAudio(audioMessage),
				IVideoAnalyticsMessage analyticsMessage => ConvertAnalytics(analyticsMessage),
				_                                    => null
			};
		}

		/// <summary>
		/// Throws when the data isn't native memory, and inside the loop that exception completes
		/// the stream with it.
		/// </summary>
		private static IExportMessage ConvertAudio(IAudioMessage audioMessage)
		{
			var dataHandle = ConvertData(audioMessage.Data);
			if (dataHandle == null) 
				throw new ArgumentNullException(nameof(audioMessage));

			return new ExportAudioMessage
			{
				Data = dataHandle,
				AudioCodecType = ConvertAudioCodecType(audioMessage.AudioCodecType),
				Timestamp = audioMessage.Timestamp,
				SampleRate = audioMessage.SampleRate
			};
		}

		private static IExportMessage ConvertVideo(IVideoMessage videoMessage)
		{
			var dataHandle = ConvertData(videoMessage.Data);
			if (dataHandle == null) 
				throw new ArgumentNullException(nameof(videoMessage));

			return new ExportVideoMessage
			{
				CodecType = ConvertVideoCodecType(videoMessage.ImageCodecType),
				Data = dataHandle,
				IsKeyFrame = videoMessage.IsKeyFrame,
				KeyFrameIdx = videoMessage.KeyFrameIdx,
				Timestamp = videoMessage.Timestamp
			};
		}

		private static IExportMessage ConvertAnalytics(IVideoAnalyticsMessage analyticsMessage)
		{
			var dataHandle = ConvertData(analyticsMessage.Data);
			if (dataHandle == null)
				throw new ArgumentNullException(nameof(analyticsMessage));
			
			return new ExportVideoAnalyticsMessage
			{
				CodecType = ConvertVideoCodecType(analyticsMessage.ImageCodecType),
				Data = dataHandle,
				IsKeyFrame = analyticsMessage.IsKeyFrame,
				KeyFrameIdx = analyticsMessage.KeyFrameIdx,
				DeltaFrameIndex = analyticsMessage.DeltaFrameIndex,
				Timestamp = analyticsMessage.Timestamp
			};
		}

		private static CodecType ConvertAudioCodecType(AudioCodecType codec)
		{
			return codec switch
			{
				AudioCodecType.Alaw         => CodecType.Alaw,
				AudioCodecType.Ulaw         => CodecType.Mulaw,
				AudioCodecType.G726_2       => CodecType.G726_2,
				AudioCodecType.G726_3       => CodecType.G726_3,
				AudioCodecType.G726_4       => CodecType.G726_4,
				AudioCodecType.G726_5       => CodecType.G726_5,
				AudioCodecType.G722         => CodecType.G726_5,
				AudioCodecType.Unknown      => CodecType.G711,
				AudioCodecType.G711_MODIFED => CodecType.G711Modified,
				AudioCodecType.AAC          => CodecType.AAC,
				AudioCodecType.PCM          => CodecType.PCM,
				AudioCodecType.Empty	    => CodecType.Empty,
				_                           => throw new ArgumentOutOfRangeException(nameof(codec), codec, null)
			};
		}

		/// <summary>
		/// Unlike the audio mapping, unlisted codecs fall back to Mjpeg instead of throwing.
		/// </summary>
		private static CodecType ConvertVideoCodecType(ImageCodecType codecType)
		{
			return codecType switch
			{
				ImageCodecType.Jpeg  => CodecType.Jpeg,
				ImageCodecType.Jpeg1 => CodecType.Jpeg,
				ImageCodecType.Jpeg2 => CodecType.Jpeg,
				ImageCodecType.H264  => CodecType.H264,
				ImageCodecType.Mjpeg1 => CodecType.Mjpeg,
				ImageCodecType.Mjpeg2 => CodecType.Mpeg4,
				ImageCodecType.H265 => CodecType.H265,
				_ => CodecType.Mjpeg
			};
		}

		/// <summary>
		/// Copies the whole native buffer into a new handle of the same size, so the export message
		/// holds its own bytes apart from the archive frame. Any other IFrameData yields null.
		/// </summary>
		private static unsafe IMessageData ConvertData(IFrameData data)
		{
			if (!(data is SafeNativeMemoryHandle handle))
				return null;

			var memoryHandle = new ExportMessageDataHandle(handle.Size);
			System.Buffer.MemoryCopy(handle.DangerousGetHandle().ToPointer(), memoryHandle.DangerousGetHandle().ToPointer(), handle.Size, handle.Size);
			return memoryHandle;
		}

		/// <summary>
		/// Handlers are removed first so that an archive event arriving later can't call Cancel on
		/// the disposed token source. Completing the writer lets readers of VideoStream finish once
		/// they drain the buffered messages.
		/// </summary>
		public void Dispose()
		{
			_archiveVideoSource.EndOfRecording -= HandleArchiveEvent;
			_archiveVideoSource.Disconnected   -= HandleArchiveEvent;

			_lifetimeToken.Cancel();
			_lifetimeToken.Dispose();

			_processTokenSource?.Cancel();
			_processTokenSource?.Dispose();

			MessagesWriter.TryComplete();

			_archiveVideoSource.Dispose();
		}
	}
}
