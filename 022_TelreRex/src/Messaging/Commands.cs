/*
 * Builds the outgoing command messages for a video server connection. Each class fixes its command
 * identifier and turns its own fields into a payload, either text from GetText for StringCommand
 * subclasses or bytes from GetData for BinaryCommand subclasses. Subscribe and unsubscribe
 * commands share two abstract bases that print a numeric code, and each family adds its own offset
 * or bit flags to a channel or device ID. Settable properties such as Mode or EnableSubstream
 * change the payload only if they are set before it is built. A few classes also have a
 * Deserialize method that reads the same byte layout back from a BytesReader.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using JetBrains.Annotations;
using TelreRex.Archive;
using TelreRex.Utils;

namespace TelreRex.Messaging
{
	#region COMMON COMMANDS

	/// <summary>
	/// Base for every subscription request: a subclass supplies only a numeric code, and this class
	/// sends it as SUBSCRIBE text.
	/// </summary>
	internal abstract class SubscribeCommand : StringCommand
	{
		internal sealed override StringCommands Command { get; } = StringCommands.SUBSCRIBE;
		protected abstract int GetSubscribeCode();

		/// <summary>
		/// Prints the code with invariant formatting, so the digits do not depend on the client's
		/// culture, for example 203 becomes "203". The protocol version does not affect the text.
		/// </summary>
		protected sealed override string GetText(int protocolVersion)
		{
			return GetSubscribeCode().ToString(NumberFormatInfo.InvariantInfo);
		}
	}

	/// <summary>
	/// Mirror of SubscribeCommand for UNSUBSCRIBE. A subclass returns the code, which is printed
	/// with invariant formatting.
	/// </summary>
	internal abstract class UnsubscribeCommand : StringCommand
	{
		internal sealed override StringCommands Command { get; } = StringCommands.UNSUBSCRIBE;
		protected abstract int GetUnsubscribeCode();

		protected sealed override string GetText(int protocolVersion)
		{
			return GetUnsubscribeCode().ToString(NumberFormatInfo.InvariantInfo);
		}
	}

	/// <summary>
	/// Switches one output pin on a device addressed by AdamID. The payload is three
	/// space-separated numbers.
	/// </summary>
	internal class AdamSwitchCommand : StringCommand
	{
		internal sealed override StringCommands Command { get; } = StringCommands.ADAM_SWITCH;
		public int AdamID { get; }
		public int PinID { get; }
		public bool NewState { get; }

		public AdamSwitchCommand(int adamID, int pinID, bool newState)
		{
			AdamID = adamID;
			PinID = pinID;
			NewState = newState;
		}

		protected sealed override string GetText(int protocolVersion)
		{
			// State goes between the two IDs as 1 or 0, so device 3, pin 7, on gives "3 1 7", and
			// off gives "3 0 7".
			return NewState ? $"{AdamID} 1 {PinID}" : $"{AdamID} 0 {PinID}";
		}
	}

	internal class VersSwitchCommand : StringCommand
	{
		internal sealed override StringCommands Command { get; } = StringCommands.VERS_SWITCH;

		public VersSwitchCommand(int address, int mask)
		{
			Address = address;
			Mask = mask;
		}

		public int Address { get; }
		public int Mask { get; }

		protected sealed override string GetText(int protocolVersion)
		{
			// Sends the address and mask as two decimal numbers, for example 5 and 12 give "5 12".
			return $"{Address} {Mask}";
		}
	}

	/// <summary>
	/// Pin switch sent through the IPPTZ text channel. The base text is "channelID 17 mask", where
	/// 17 is CommandId and the mask holds both the pin and its new state.
	/// </summary>
	internal class IPCameraPinCommand : IPPTZCommand
	{
		public IPCameraPinCommand(int channelID, int pinID, bool newState)
			: base($"{channelID} {CommandId} {CalcStateMask(pinID, newState)}")
		{
		}

		public const int CommandId = 17;

		/// <summary>
		/// Shifts the pin index up by one, so pin 0 can still carry a sign. The sign then holds the
		/// state: pin 0 on gives 1, pin 0 off gives -1, and pin 4 off gives -5.
		/// </summary>
		private static int CalcStateMask(int pinID, bool newState)
		{
			pinID += 1;
			if (!newState)
				return -pinID;
			return pinID;
		}

		/// <summary>
		/// Inverse of CalcStateMask. For -5 it gives pin 4 off, for 1 pin 0 on, and 0 cannot be
		/// decoded, so it returns false with pin 0 and state off.
		/// </summary>
		internal static bool TryParseStateMask(int state, out int pinIndex, out bool newState)
		{
			if (state < 0)
			{
				newState = false;
				pinIndex = -state - 1;
				return true;
			}

			if (state == 0)
			{
				pinIndex = 0;
				newState = false;
				return false;
			}

			newState = true;
			pinIndex = state - 1;
			return true;
		}
	}

	/// <summary>
	/// Sends caller-built text verbatim under the AV command. A null text is rejected at
	/// construction, so GetText never returns null.
	/// </summary>
	internal class ArecontVisionCommand : StringCommand
	{
		internal sealed override StringCommands Command { get; } = StringCommands.AV;

		public ArecontVisionCommand([NotNull] string commandText)
		{
			CommandText = commandText ?? throw new ArgumentNullException(nameof(commandText));
		}

		[NotNull]
		public string CommandText { get; }

		protected sealed override string GetText(int protocolVersion)
		{
			return CommandText;
		}
	}

	/// <summary>
	/// Wraps an ONVIF request in a binary packet. The packet is built once in the constructor, and
	/// GetData serializes it again on each call.
	/// </summary>
	internal sealed class OnvifCommand : BinaryCommand
	{
		internal sealed override BinaryCommands Command { get; } = BinaryCommands.ONVIF;
		private readonly IOnvifCommandsPacket _packetBuilder;

		public OnvifCommand(Uri uri, short packetId, int camNo, byte[] dataToSend, int tcpHoldSock, int version, short timeout)
		{
			// The factory picks a packet builder for the given protocol version. The same builder
			// must serialize the packet later, so it is kept in a field rather than used only
			// here.
			_packetBuilder = OnvifMessageFactory.Create(version);
			OnvifPacket = _packetBuilder.PrepareOnvifCommandToServer(uri, packetId, camNo, dataToSend, timeout, tcpHoldSock);
		}

		/// <summary>
		/// Builds the packet with no URI, no payload, packet ID 0, timeout 0 and version 2. Only
		/// the socket ID, passed as tcpHoldSock, and the camera number carry information.
		/// </summary>
		public static OnvifCommand CreateCloseConnectionCommand(int socketId, int camNo)
		{
			return new OnvifCommand(null, 0, camNo, null, socketId, 2, 0);
		}

		public OnvifCommandsPacket OnvifPacket { get; }

		protected sealed override byte[] GetData()
		{
			return _packetBuilder.Serialize(OnvifPacket);
		}
	}
	#endregion

	#region DETECTORS COMMANDS

	/// <summary>
	/// Fixed subscription code 100, with no parameters.
	/// </summary>
	internal class SubscribeSettingsCommand : SubscribeCommand
	{
		protected sealed override int GetSubscribeCode() => 100;
	}

	/// <summary>
	/// Detector event subscription. The base code is 200 plus the channel, and Mode adds a flag for
	/// attached images.
	/// </summary>
	internal class SubscribeDetectorCommand : SubscribeCommand
	{
		public SubscribeDetectorCommand(int channelID)
		{
			// Negative IDs are rejected here, so the code computed below is never under 200. Zero
			// is accepted despite the message text.
			if (channelID < 0)
				throw new ArgumentOutOfRangeException(nameof(channelID), channelID, "Channel ID must be positive number!");
			ChannelID = channelID;
		}

		public int ChannelID { get; }
		public DetectorSubscriptionMode Mode { get; set; }

		/// <summary>
		/// Example: channel 3 with WithSubstreamImage gives 200 + 3 + 0x40 = 267, with
		/// WithMainstreamImage gives 235, and any other mode leaves 203.
		/// </summary>
		protected sealed override int GetSubscribeCode()
		{
			int subscribeCode = 200 + ChannelID;
			switch (Mode)
			{
				case DetectorSubscriptionMode.WithSubstreamImage:
					subscribeCode += 0x40;
					break;
				case DetectorSubscriptionMode.WithMainstreamImage:
					subscribeCode += 0x20;
					break;
			}
			return subscribeCode;
		}
	}

	/// <summary>
	/// Unsubscribes detector events with 200 plus the channel. No mode flag is added, so the code
	/// matches a subscription made without image flags.
	/// </summary>
	internal class UnsubscribeDetectorCommand : UnsubscribeCommand
	{
		public UnsubscribeDetectorCommand(int channelID)
		{
			if (channelID < 0)
				throw new ArgumentOutOfRangeException(nameof(channelID), channelID, "Channel ID must be positive number!");
			ChannelID = channelID;
		}

		public int ChannelID { get; }

		protected sealed override int GetUnsubscribeCode()
		{
			return 200 + ChannelID;
		}
	}
	#endregion

	#region CONTACTS COMMANDS

	/// <summary>
	/// Contact subscription code is 400 plus the device ID, so device 2 sends "402".
	/// </summary>
	internal class SubscribeContactsCommand : SubscribeCommand
	{
		public SubscribeContactsCommand(int deviceID)
		{
			if (deviceID < 0)
				throw new ArgumentOutOfRangeException(nameof(deviceID), deviceID, "Device ID must be positive number!");
			DeviceID = deviceID;
		}

		public int DeviceID { get; }

		protected sealed override int GetSubscribeCode()
		{
			return 400 + DeviceID;
		}
	}
	#endregion

	#region LOG COMMANDS

	/// <summary>
	/// Log subscription and unsubscription both use the fixed code 500.
	/// </summary>
	internal class SubscribeLogCommand : SubscribeCommand
	{
		protected sealed override int GetSubscribeCode() => 500;
	}

	internal class UnsubscribeLogCommand : UnsubscribeCommand
	{
		protected sealed override int GetUnsubscribeCode() => 500;
	}
	#endregion

	#region MISCELLANEOUS COMMANDS

	/// <summary>
	/// Sends FLUSH_STORAGE with an empty text payload.
	/// </summary>
	internal class FlushStorageCommand : StringCommand
	{
		internal sealed override StringCommands Command { get; } = StringCommands.FLUSH_STORAGE;

		protected sealed override string GetText(int protocolVersion)
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// Requests the archive day list with no payload bytes. Command has no initializer here, so it
	/// keeps the enum's default value.
	/// </summary>
	internal sealed class GetArchiveDaysListCommand : BinaryCommand
	{
		internal sealed override BinaryCommands Command { get; }

		protected sealed override byte[] GetData()
		{
			return EmptyData;
		}
	}

	/// <summary>
	/// Asks for the recorded times of one day. The date travels as the bytes of its day index, in
	/// the machine's byte order from BitConverter.
	/// </summary>
	internal sealed class GetArchiveTimesListCommand : BinaryCommand
	{
		internal sealed override BinaryCommands Command { get; } = BinaryCommands.DAYLIST;
		public DateTime Date { get; }

		public GetArchiveTimesListCommand(DateTime date)
		{
			Date = date;
		}

		protected sealed override byte[] GetData()
		{
			return BitConverter.GetBytes(TimeConverter.DateToDayIndex(Date));
		}
	}

	/// <summary>
	/// Export variant of the archive filter. It sends the same filter bytes as the base class, but
	/// chooses the command from the server version.
	/// </summary>
	internal sealed class SetExportArchiveFilterCommand : SetArchiveFilterCommand
	{
		internal sealed override BinaryCommands Command { get; }

		public SetExportArchiveFilterCommand(PlaybackSettings playbackSettings, DominationVersion version)
			: base(playbackSettings, version)
		{
			// Servers that support user actions get PLAYER_EXPORT, and all others get the plain
			// FILTER command. This override replaces the base FILTER value, so the choice made
			// here is the one sent.
			Command = TelreRexServerFeatures.IsUserActionSupported(version) ? BinaryCommands.PLAYER_EXPORT : BinaryCommands.FILTER;
		}
	}

	/// <summary>
	/// Sends a StorageFilter as FILTER. The filter's bytes depend on the server version captured at
	/// construction.
	/// </summary>
	internal class SetArchiveFilterCommand : BinaryCommand
	{
		private readonly DominationVersion _version;

		internal override BinaryCommands Command { get; } = BinaryCommands.FILTER;

		internal StorageFilter Filter { get; }

		public SetArchiveFilterCommand(PlaybackSettings playbackSettings, DominationVersion version)
			: this(playbackSettings.CreateFilter(), version)
		{
		}

		/// <summary>
		/// Private, so outside code can only create a filter through PlaybackSettings or
		/// CreateForPreview.
		/// </summary>
		private SetArchiveFilterCommand(StorageFilter filter, DominationVersion version)
		{
			Filter = filter;
			_version = version;
		}

		protected sealed override byte[] GetData()
		{
			return Filter.GetBytes(_version);
		}

		/// <summary>
		/// Builds a filter for preview thumbnails. It starts from the playback filter, then drops
		/// everything except video, takes one frame per interval, and starts from the given time.
		/// </summary>
		internal static SetArchiveFilterCommand CreateForPreview(PlaybackSettings playbackSettings, DateTime position,
			int acquirePreviewIntervalSec, DominationVersion version)
		{
			StorageFilter storageFilter = playbackSettings.CreateFilter();
			// Folds the alarm and motion channel masks into the camera mask, so those channels
			// still send video once the other streams are cleared.
			storageFilter.CameraMask |= storageFilter.AlarmMask | storageFilter.MotionMask;
			// Audio, analytics and analytics-with-video masks are replaced with empty masks of the
			// same Count, so the filter keeps its channel count but selects nothing.
			storageFilter.AudioMask = new TelreRexMask(0, 0, storageFilter.AudioMask.Count);
			storageFilter.MiscMask = MiscMask.None;
			storageFilter.AnalyticsMask = new TelreRexMask(0, 0, storageFilter.AnalyticsMask.Count);
			storageFilter.AnalyticsWithVideoMask = new TelreRexMask(0, 0, storageFilter.AnalyticsWithVideoMask.Count);
			// Skips the requested number of seconds between frames, with no extra frame skipping.
			// For example, 60 asks for about one frame per minute.
			storageFilter.SkipSeconds = (uint)acquirePreviewIntervalSec;
			storageFilter.SkipFrames = 0;
			storageFilter.TimePosition = (uint)TimeConverter.TimeToTimeIndex(position);
			return new SetArchiveFilterCommand(storageFilter, version);
		}
	}

	/// <summary>
	/// Sends a second filter kind, StorageFilter2, built from per-channel time gaps, as FILTER2
	/// with version-dependent bytes.
	/// </summary>
	internal class SetChannelsTimeGapsFilterCommand : BinaryCommand
	{
		private readonly DominationVersion _version;

		internal sealed override BinaryCommands Command { get; } = BinaryCommands.FILTER2;

		internal StorageFilter2 Filter2 { get; }

		public SetChannelsTimeGapsFilterCommand(PlaybackSettings playbackSettings, DominationVersion version)
			: this(playbackSettings.CreateChannelsTimeGapsFilter(), version)
		{
		}

		private SetChannelsTimeGapsFilterCommand(StorageFilter2 filter2, DominationVersion version)
		{
			Filter2 = filter2;
			_version = version;
		}

		protected sealed override byte[] GetData()
		{
			return Filter2.GetBytes(_version);
		}
	}

	/// <summary>
	/// Acknowledges archive frames and asks for more. The payload is a single 4-byte count in
	/// machine byte order.
	/// </summary>
	internal sealed class RequestArchiveFramesCommand : BinaryCommand
	{
		internal sealed override BinaryCommands Command { get; } = BinaryCommands.ACK;

		/// <summary>
		/// Shared instance for the common request of one more frame. It holds no mutable state, so
		/// reusing it is fine.
		/// </summary>
		internal static readonly RequestArchiveFramesCommand RequestOneMore = new RequestArchiveFramesCommand(1);

		public int FramesCount { get; }

		public RequestArchiveFramesCommand(int framesCount)
		{
			FramesCount = framesCount;
		}

		protected sealed override byte[] GetData()
		{
			return BitConverter.GetBytes(FramesCount);
		}
	}

	/// <summary>
	/// Base for playback direction changes: each subclass fixes one PlayDirection, and all of them
	/// send it as PLAY.
	/// </summary>
	internal abstract class SetDirectionCommand : BinaryCommand
	{
		internal sealed override BinaryCommands Command { get; } = BinaryCommands.PLAY;

		internal PlayDirection PlayDirection { get; }

		internal SetDirectionCommand(PlayDirection playDirection)
		{
			PlayDirection = playDirection;
		}

		protected sealed override byte[] GetData()
		{
			// The enum value is narrowed to a signed byte and reinterpreted as unsigned, so a
			// negative member value such as -1 goes out as 0xFF. Values outside -128..127 would
			// lose their high bits.
			return new[] { unchecked((byte)(sbyte)PlayDirection) };
		}
	}

	/// <summary>
	/// Continuous forward playback.
	/// </summary>
	internal sealed class SetPlayDirectionCommand : SetDirectionCommand
	{
		public SetPlayDirectionCommand()
			: base(PlayDirection.ForwardContinuous)
		{
		}
	}

	/// <summary>
	/// Continuous backward playback.
	/// </summary>
	internal sealed class SetPlayBackwardDirectionCommand : SetDirectionCommand
	{
		public SetPlayBackwardDirectionCommand()
			: base(PlayDirection.BackwardContinuous)
		{
		}
	}

	/// <summary>
	/// Stops playback.
	/// </summary>
	internal sealed class SetStopDirectionCommand : SetDirectionCommand
	{
		public SetStopDirectionCommand()
			: base(PlayDirection.Stop)
		{
		}
	}

	/// <summary>
	/// Forward jump playback.
	/// </summary>
	internal sealed class SetForwardJumpPlayDirectionCommand : SetDirectionCommand
	{
		public SetForwardJumpPlayDirectionCommand()
			: base(PlayDirection.ForwardJump)
		{
		}
	}

	/// <summary>
	/// Backward jump playback.
	/// </summary>
	internal sealed class SetBackwardJumpPlayDirectionCommand : SetDirectionCommand
	{
		public SetBackwardJumpPlayDirectionCommand()
			: base(PlayDirection.BackwardJump)
		{
		}
	}

	/// <summary>
	/// Steps forward one frame.
	/// </summary>
	internal sealed class SetForwardOneFrameDirectionCommand : SetDirectionCommand
	{
		public SetForwardOneFrameDirectionCommand()
			: base(PlayDirection.ForwardOneFrame)
		{
		}
	}

	/// <summary>
	/// Steps backward one frame.
	/// </summary>
	internal sealed class SetBackwardOneFrameDirectionCommand : SetDirectionCommand
	{
		public SetBackwardOneFrameDirectionCommand()
			: base(PlayDirection.BackwardOneFrame)
		{
		}
	}

	/// <summary>
	/// Chooses which archive channel gets the full frame stream. One signed byte goes out under
	/// ZOOMCAM.
	/// </summary>
	internal sealed class SetArchiveFrameReceiveModeCommand : BinaryCommand
	{
		internal sealed override BinaryCommands Command { get; } = BinaryCommands.ZOOMCAM;

		public sbyte ChannelID { get; }

		public SetArchiveFrameReceiveModeCommand(PlaybackSettings.StreamSpeed streamSpeed)
		{
			ChannelID = FullStreamIndex(streamSpeed);
		}

		/// <summary>
		/// -2 means all channels and -1 means none. AllChannels is checked first, so it wins even
		/// when a channel is also set. Otherwise the channel index is narrowed to a signed byte.
		/// </summary>
		private static sbyte FullStreamIndex(PlaybackSettings.StreamSpeed streamSpeed)
		{
			if (streamSpeed.AllChannels)
				return -2;

			if (streamSpeed.FullStreamChannel == null)
				return -1;

			return (sbyte)streamSpeed.FullStreamChannel;
		}

		protected sealed override byte[] GetData()
		{
			// The signed value is reinterpreted as a byte, so -2 is sent as 0xFE and -1 as 0xFF.
			return new[] { unchecked((byte)ChannelID) };
		}
	}

	/// <summary>
	/// Moves archive playback to a moment. The payload is the bytes of that time's index in machine
	/// byte order.
	/// </summary>
	internal sealed class RewindArchiveCommand : BinaryCommand
	{
		internal sealed override BinaryCommands Command { get; } = BinaryCommands.REWIND;

		public DateTime Position { get; }

		public RewindArchiveCommand(DateTime position)
		{
			Position = position;
		}

		protected sealed override byte[] GetData()
		{
			return BitConverter.GetBytes(TimeConverter.TimeToTimeIndex(Position));
		}
	}

	/// <summary>
	/// Stores a user message in the archive. The payload is a three-byte header of version, type
	/// and source index, followed by the encoded text.
	/// </summary>
	internal sealed class StoreUserMessageCommand : BinaryCommand
	{
		internal sealed override BinaryCommands Command { get; } = BinaryCommands.STORE_MSG;

		public byte Version { get; }
		public byte MessageType { get; }
		public byte SrcIndex { get; }
		public string Message { get; }

		public StoreUserMessageCommand(byte version, byte messageType, byte srcIndex, string message)
		{
			Version = version;
			MessageType = messageType;
			SrcIndex = srcIndex;
			Message = message;
		}

		protected sealed override byte[] GetData()
		{
			// The encoder is given 3, and the next three writes overwrite bytes 0 to 2 with the
			// header. The text therefore has to start after them, and the buffer must hold at
			// least three bytes.
			byte[] buffer = TelreRexEncoding.ObsoleteEncodeString(Message, 3);
			buffer[0] = Version;
			buffer[1] = MessageType;
			buffer[2] = SrcIndex;
			return buffer;
		}

		/// <summary>
		/// Reads the layout written by GetData: three header bytes, then every remaining byte of
		/// the reader is decoded as the message text.
		/// </summary>
		public static StoreUserMessageCommand Deserialize(BytesReader reader)
		{
			byte version = reader.ReadByte();
			byte messageType = reader.ReadByte();
			byte srcIndex = reader.ReadByte();
			string message = reader.ReadString(reader.Length - reader.Position, TelreRexEncoding.Instance);
			return new StoreUserMessageCommand(version, messageType, srcIndex, message);
		}
	}

	/// <summary>
	/// Sends caller-built PTZ text verbatim, and null text is rejected.
	/// </summary>
	internal class PTZCommand : StringCommand
	{
		internal sealed override StringCommands Command { get; } = StringCommands.PTZ;

		public PTZCommand([NotNull] string commandText)
		{
			CommandText = commandText ?? throw new ArgumentNullException(nameof(commandText));
		}

		[NotNull]
		public string CommandText { get; }

		protected sealed override string GetText(int protocolVersion)
		{
			return CommandText;
		}
	}

	/// <summary>
	/// Same as PTZCommand, but under the PTZ2 command.
	/// </summary>
	internal class PTZ2Command : StringCommand
	{
		internal sealed override StringCommands Command { get; } = StringCommands.PTZ2;

		public PTZ2Command([NotNull] string commandText)
		{
			CommandText = commandText ?? throw new ArgumentNullException(nameof(commandText));
		}

		[NotNull]
		public string CommandText { get; }

		protected sealed override string GetText(int protocolVersion)
		{
			return CommandText;
		}
	}

	/// <summary>
	/// Binary PTZ command: a three-byte header of channel, delay and priority, then the raw command
	/// bytes.
	/// </summary>
	internal class PTZ3Command : BinaryCommand
	{
		internal sealed override BinaryCommands Command { get; } = BinaryCommands.PTZ3;

		public PTZ3Command(byte channelID, byte delay, byte priority, [NotNull] byte[] commandData)
		{
			ChannelID = channelID;
			Delay = delay;
			Priority = priority;
			CommandData = commandData ?? throw new ArgumentNullException(nameof(commandData));
		}

		public byte ChannelID { get; }
		public byte Delay { get; }
		public byte Priority { get; }
		public byte[] CommandData { get; }

		protected sealed override byte[] GetData()
		{
			// With 5 command bytes the buffer is 8 long. The header is at 0 to 2, and the data is
			// copied from offset 3.
			byte[] buffer = new byte[3 + CommandData.Length];
			buffer[0] = ChannelID;
			buffer[1] = Delay;
			buffer[2] = Priority;
			CommandData.CopyTo(buffer, 3);
			return buffer;
		}
	}

	/// <summary>
	/// Sends IPPTZ text verbatim. IPCameraPinCommand builds on this with its own formatted text.
	/// </summary>
	internal class IPPTZCommand : StringCommand
	{
		internal sealed override StringCommands Command { get; } = StringCommands.IPPTZ;

		public IPPTZCommand([NotNull] string commandText)
		{
			CommandText = commandText ?? throw new ArgumentNullException(nameof(commandText));
		}

		[NotNull]
		public string CommandText { get; }

		protected sealed override string GetText(int protocolVersion)
		{
			return CommandText;
		}
	}

	/// <summary>
	/// Asks for the ONVIF PTZ presets of one channel. The channel number is the whole text.
	/// </summary>
	internal class ONVIFPTZPRESETSCommand : StringCommand
	{
		internal sealed override StringCommands Command { get; } = StringCommands.ONVIFPTZPRESETS;

		public ONVIFPTZPRESETSCommand(int channelId)
		{
			CommandText = channelId.ToString();
		}

		[NotNull]
		public string CommandText { get; }

		protected sealed override string GetText(int protocolVersion)
		{
			return CommandText;
		}
	}

	/// <summary>
	/// Sets the "timegap" parameter through SetCommand. The value is worked out once, before the
	/// base constructor runs, so it is fixed for the command's lifetime.
	/// </summary>
	internal class SetTimegapCommand : SetCommand
	{
		private const int SubStreamBit = 0x20;
		private const int ArecontH264IFramesLimit = 8;
		private const int FullStreamTimegapMin = 110;
		private const int GetImageThresholdClient = 1_990;
		private const int GetImageThresholdNVR = 2_990;
		public int ChannelID { get; }
		public VideoStreamMode Mode { get; }

		public SetTimegapCommand(int channelID, VideoStreamMode mode)
			: base("timegap", CalculateTimegap(mode).ToString(CultureInfo.InvariantCulture))
		{
			Mode = mode;
			ChannelID = channelID;
		}

		/// <summary>
		/// AllFrames gives 1, KeyFramesOnly gives 110 (FullStreamTimegapMin), and any other mode
		/// gives -1.
		/// </summary>
		private static int CalculateTimegap(VideoStreamMode videoMode)
		{
			if (videoMode == VideoStreamMode.AllFrames)
				return 1;

			return videoMode == VideoStreamMode.KeyFramesOnly ? FullStreamTimegapMin : -1;
		}
	}

	/// <summary>
	/// Sends the realtime stream filter. A four-byte header is followed by one mode byte per
	/// channel.
	/// </summary>
	internal class SetRealtimeFilterCommand : BinaryCommand
	{
		private readonly byte _version;
		private readonly byte _reserved;

		internal sealed override BinaryCommands Command { get; } = BinaryCommands.RT_FILTER;

		public SetRealtimeFilterCommand(RealtimeFilterServerMode serverMode, [NotNull] IReadOnlyList<RealtimeFilterChannelMode> channels)
		{
			Channels = channels ?? throw new ArgumentNullException(nameof(channels));
			// The count must fit the single count byte written in GetData. The limit of 128 keeps
			// it within that byte.
			if (channels.Count > 128)
				throw new ArgumentOutOfRangeException(nameof(channels), "Array is too large!");

			ServerMode = serverMode;
			_version = 1;
			_reserved = 0;
		}

		public RealtimeFilterServerMode ServerMode { get; }
		public IReadOnlyList<RealtimeFilterChannelMode> Channels { get; }

		protected sealed override byte[] GetData()
		{
			int count = Channels.Count;
			
			// Layout: version 1, server mode, channel count, reserved 0, then the channel modes.
			// Three channels give 7 bytes.
			byte[] bytes = new byte[4 + count];
			BytesWriter writer = new BytesWriter(bytes);
			writer.Write(_version);
			writer.Write((byte)ServerMode);
			writer.Write((byte)count);
			writer.Write(_reserved);

			foreach (var mode in Channels)
				writer.Write((byte)mode);

			return bytes;
		}

		/// <summary>
		/// Reads the layout back. The version and reserved bytes are read only to skip them, and
		/// the constructor applies the 128-channel limit again.
		/// </summary>
		public static SetRealtimeFilterCommand Deserialize(BytesReader reader)
		{
			_ = reader.ReadByte();

			var serverMode = (RealtimeFilterServerMode)reader.ReadByte();
			byte count = reader.ReadByte();
			_ = reader.ReadByte();

			List<RealtimeFilterChannelMode> modes = new List<RealtimeFilterChannelMode>();

			for (int i = 0; i < count; i++)
			{
				var mode = (RealtimeFilterChannelMode)reader.ReadByte();
				modes.Add(mode);
			}

			return new SetRealtimeFilterCommand(serverMode, modes);
		}
	}

	/// <summary>
	/// Requests one still image from a channel. How the substream is asked for depends on the
	/// protocol version.
	/// </summary>
	internal class GetImageCommand : StringCommand
	{
		internal sealed override StringCommands Command { get; } = StringCommands.GETIMAGE;
		public int ChannelID { get; }
		public bool ReceiveSubstream { get; }

		public GetImageCommand(int channelID, bool receiveSubstream)
		{
			ChannelID = channelID;
			ReceiveSubstream = receiveSubstream;
		}

		protected sealed override string GetText(int protocolVersion)
		{
			// Without the substream the text is just the channel number. Protocol 0 instead ORs a
			// substream bit into the number, and newer protocols append " 1", so channel 4 becomes
			// "4 1".
			if (!ReceiveSubstream)
				return ChannelID.ToString(NumberFormatInfo.InvariantInfo);

			if (protocolVersion == 0)
				return (ChannelID | VideoClientConst.SubStreamBit).ToString(NumberFormatInfo.InvariantInfo);

			return $"{ChannelID} 1";
		}
	}

	/// <summary>
	/// Live video subscription. The code is the channel number with flag bits ORed in.
	/// </summary>
	internal class SubscribeVideoCommand : SubscribeCommand
	{
		private const int FullFrameBitForOldVersions = 0x10;
		private const int SubstreamBit = 0x20;

		public SubscribeVideoCommand(int channelID)
		{
			if (channelID < 0)
				throw new ArgumentOutOfRangeException(nameof(channelID), channelID, "Channel ID must be positive number!");
			ChannelID = channelID;
		}

		public int ChannelID { get; }
		internal bool EnableMotionGraph { get; set; }
		public bool EnableSubstream { get; set; }
		public VideoStreamMode Mode { get; set; }

		/// <summary>
		/// EnableMotionGraph adds 0x10 and EnableSubstream adds 0x20. For example, channel 5 with
		/// the substream gives 37, and with both flags gives 53.
		/// </summary>
		protected override int GetSubscribeCode()
		{
			int subscribeCode = ChannelID;
			if (EnableMotionGraph)
				subscribeCode |= FullFrameBitForOldVersions;
			if (EnableSubstream)
				subscribeCode |= SubstreamBit;

			return subscribeCode;
		}
	}

	/// <summary>
	/// Low-latency variant of the video subscription. It uses its own flags in place of the
	/// motion-graph and substream bits.
	/// </summary>
	internal class SubscribeLowLatencyMainstreamVideoCommand : SubscribeVideoCommand
	{
		private const int ManyDeltaMainStream = 0x40;
		private const int ManyDeltaSubStream = 0x400;

		public SubscribeLowLatencyMainstreamVideoCommand(int channelID)
			: base(channelID)
		{
		}

		/// <summary>
		/// Only one of two bits is added: 0x400 for the substream or 0x40 for the mainstream.
		/// Channel 5 gives 1029 or 69, and EnableMotionGraph has no effect here.
		/// </summary>
		protected sealed override int GetSubscribeCode()
		{
			int subscribeCode = ChannelID;
			if (EnableSubstream)
				subscribeCode |= ManyDeltaSubStream;
			else
				subscribeCode |= ManyDeltaMainStream;

			return subscribeCode;
		}
	}

	/// <summary>
	/// Mirrors SubscribeVideoCommand with the same 0x10 and 0x20 bits. The flags must match the
	/// ones used to subscribe, or the codes will differ.
	/// </summary>
	internal class UnsubscribeVideoCommand : UnsubscribeCommand
	{
		private const int FullFrameBitForOldVersions = 0x10;
		private const int SecondStreamBit = 0x20;

		public UnsubscribeVideoCommand(int channelID)
		{
			if (channelID < 0)
				throw new ArgumentOutOfRangeException(nameof(channelID), channelID, "Channel ID must be positive number!");
			ChannelID = channelID;
		}

		public int ChannelID { get; }
		internal bool EnableMotionGraph { get; set; }

		public bool EnableSubstream { get; set; }

		protected override int GetUnsubscribeCode()
		{
			int unsubscribeCode = ChannelID;
			if (EnableMotionGraph)
				unsubscribeCode |= FullFrameBitForOldVersions;
			if (EnableSubstream)
				unsubscribeCode |= SecondStreamBit;

			return unsubscribeCode;
		}
	}

	internal class UnsubscribeLowLatencyMainstreamVideoCommand : UnsubscribeVideoCommand
	{
		private const int ManyDeltaMainStream = 0x40;
		private const int ManyDeltaSubStream = 0x400;

		public UnsubscribeLowLatencyMainstreamVideoCommand(int channelID)
			: base(channelID)
		{
		}

		/// <summary>
		/// Uses the same 0x400 and 0x40 choice as the low-latency subscription, so the same channel
		/// and substream setting give the same code.
		/// </summary>
		protected sealed override int GetUnsubscribeCode()
		{
			int unsubscribeCode = ChannelID;
			if (EnableSubstream)
				unsubscribeCode |= ManyDeltaSubStream;
			else
				unsubscribeCode |= ManyDeltaMainStream;

			return unsubscribeCode;
		}
	}

	/// <summary>
	/// Acknowledges a key frame by sending its ID as invariant text.
	/// </summary>
	internal sealed class KeyFrameAckCommand : StringCommand
	{
		internal sealed override StringCommands Command { get; } = StringCommands.KEYFRAME_ACK;

		public KeyFrameAckCommand(int keyFrameID)
		{
			KeyFrameID = keyFrameID;
		}

		public int KeyFrameID { get; }

		protected sealed override string GetText(int protocolVersion)
		{
			return KeyFrameID.ToString(NumberFormatInfo.InvariantInfo);
		}
	}

	/// <summary>
	/// Audio subscription code is 300 plus the channel, so channel 1 sends "301".
	/// </summary>
	internal class SubscribeAudioCommand : SubscribeCommand
	{
		public SubscribeAudioCommand(int channelID)
		{
			if (channelID < 0)
				throw new ArgumentOutOfRangeException(nameof(channelID), channelID, "Channel ID must be positive number!");
			ChannelID = channelID;
		}

		public int ChannelID { get; }

		protected sealed override int GetSubscribeCode()
		{
			return 300 + ChannelID;
		}
	}

	/// <summary>
	/// Uploads audio for a channel. A 12-byte header is followed by the samples from the given
	/// segment.
	/// </summary>
	internal class SaveAudioCommand : BinaryCommand
	{
		private readonly byte _channelID;
		private readonly byte _payloadType;
		private readonly byte _sampleRate;
		private readonly byte _resendMode;
		private readonly int _durationMs;
		private readonly ArraySegment<byte> _data;

		internal sealed override BinaryCommands Command { get; } = BinaryCommands.AUDIO_SAVE;

		public SaveAudioCommand(int channelID, byte payloadType, byte sampleRate, int durationMs,
			bool resendMode, ArraySegment<byte> data)
		{
			// The channel is narrowed to one byte, so only the low 8 bits are kept and 300 would
			// become 44.
			_channelID = (byte)channelID;
			_payloadType = payloadType;
			_sampleRate = sampleRate;
			_durationMs = durationMs;
			_resendMode = (byte)(resendMode ? 1 : 0);
			_data = data;
		}

		protected sealed override byte[] GetData()
		{
			// Layout: channel, payload type, sample rate and resend flag at bytes 0 to 3, duration
			// at 4 and data length at 8 (both Int32 in machine byte order), then the data from 12.
			// 100 audio bytes give a 112-byte buffer.
			byte[] buffer = new byte[12 + _data.Count];
			buffer[0] = _channelID;
			buffer[1] = _payloadType;
			buffer[2] = _sampleRate;
			buffer[3] = _resendMode;
			BitConverter.GetBytes(_durationMs).CopyTo(buffer, 4);
			BitConverter.GetBytes(_data.Count).CopyTo(buffer, 8);
			System.Buffer.BlockCopy(_data.Array, _data.Offset, buffer, 12, _data.Count);
			return buffer;
		}
	}
	#endregion

	#region CONTROL COMMANDS

	/// <summary>
	/// Sends HALT: the text is "1" for a forced reboot and empty otherwise.
	/// </summary>
	internal sealed class RebootCommand : StringCommand
	{
		internal sealed override StringCommands Command { get; } = StringCommands.HALT;

		public RebootCommand(bool forceReboot)
		{
			ForceReboot = forceReboot;
		}

		public bool ForceReboot { get; }

		protected sealed override string GetText(int protocolVersion)
		{
			return ForceReboot ? "1" : string.Empty;
		}
	}

	internal sealed class UpdateFirmwareCommand : BinaryCommand
	{
		internal sealed override BinaryCommands Command { get; } = BinaryCommands.UPDATE_FIRMWARE;

		/// <summary>
		/// Keeps the caller's array, not a copy, and sends it unchanged. Changes made to the array
		/// before sending will be sent too.
		/// </summary>
		public UpdateFirmwareCommand([NotNull] byte[] firmwareBytes)
		{
			FirmwareBytes = firmwareBytes ?? throw new ArgumentNullException(nameof(firmwareBytes));
		}

		public byte[] FirmwareBytes { get; }

		protected sealed override byte[] GetData()
		{
			return FirmwareBytes;
		}
	}

	internal sealed class UpdateLicenseCommand : BinaryCommand
	{
		internal sealed override BinaryCommands Command { get; } = BinaryCommands.UPDATE_HASP;

		/// <summary>
		/// Encodes the license text and copies it into an array one byte longer. The last byte
		/// stays zero, so the payload always ends with a zero byte.
		/// </summary>
		public UpdateLicenseCommand([NotNull] string license)
		{
			byte[] licenseBytes = TelreRexEncoding.Instance.GetBytes(license ?? throw new ArgumentNullException(nameof(license)));
			LicenseBytes = new byte[licenseBytes.Length + 1];
			licenseBytes.CopyTo(LicenseBytes, 0);
		}

		private byte[] LicenseBytes { get; }

		protected sealed override byte[] GetData()
		{
			return LicenseBytes;
		}
	}

	/// <summary>
	/// Asks for disk information, with no payload.
	/// </summary>
	internal sealed class GetDiskInfoCommand : BinaryCommand
	{
		internal sealed override BinaryCommands Command { get; } = BinaryCommands.GET_DISKINFO;

		protected sealed override byte[] GetData()
		{
			return EmptyData;
		}
	}

	/// <summary>
	/// Sends the HDD ID and the exchange action as two Int32 values in machine byte order, 8 bytes
	/// in all.
	/// </summary>
	internal sealed class HddHotExchangeCommand : BinaryCommand
	{
		internal sealed override BinaryCommands Command { get; } = BinaryCommands.HDDHOTEXCHANGE;

		public HddHotExchangeCommand(int hddID, int exchangeCommand)
		{
			HddID = hddID;
			ExchangeCommand = exchangeCommand;
		}

		public int HddID { get; }
		public int ExchangeCommand { get; }

		protected sealed override byte[] GetData()
		{
			byte[] buffer = new byte[8];
			BitConverter.GetBytes(HddID).CopyTo(buffer, 0);
			BitConverter.GetBytes(ExchangeCommand).CopyTo(buffer, 4);
			return buffer;
		}
	}

	/// <summary>
	/// Asks for the list of connected clients, with no payload.
	/// </summary>
	internal sealed class GetClientListCommand : BinaryCommand
	{
		internal sealed override BinaryCommands Command { get; } = BinaryCommands.GET_CLIENTLIST;

		protected sealed override byte[] GetData()
		{
			return EmptyData;
		}
	}
	#endregion

	#region ONVIF COMMANDS

	/// <summary>
	/// The ONVIF setup commands share ONVIFSETUP and differ only by their text, starting here with
	/// "Discovery".
	/// </summary>
	internal sealed class OnvifDiscoveryCommand : StringCommand
	{
		internal sealed override StringCommands Command { get; } = StringCommands.ONVIFSETUP;

		protected sealed override string GetText(int protocolVersion)
		{
			return "Discovery";
		}
	}

	/// <summary>
	/// ONVIFSETUP with the text "Clear".
	/// </summary>
	internal sealed class ClearOnvifDiscoveredCamerasCommand : StringCommand
	{
		internal sealed override StringCommands Command { get; } = StringCommands.ONVIFSETUP;

		protected sealed override string GetText(int protocolVersion)
		{
			return "Clear";
		}
	}

	/// <summary>
	/// ONVIFSETUP with the text "Master".
	/// </summary>
	internal sealed class StartOnvifDiscoveredCamerasMasterCommand : StringCommand
	{
		internal sealed override StringCommands Command { get; } = StringCommands.ONVIFSETUP;

		protected sealed override string GetText(int protocolVersion)
		{
			return "Master";
		}
	}

	internal sealed class ChangeOnvifCamerasIpCommand : StringCommand
	{
		private readonly string _currentIp;
		private readonly ushort _currentPort;
		private readonly string _newIp;
		private readonly int _prefixLength;

		internal sealed override StringCommands Command { get; } = StringCommands.ONVIFSETUP;

		public ChangeOnvifCamerasIpCommand(string currentIp, ushort currentPort, string newIp, int prefixLength)
		{
			_currentIp = currentIp;
			_currentPort = currentPort;
			_newIp = newIp;
			_prefixLength = prefixLength;
		}

		protected sealed override string GetText(int protocolVersion)
		{
			return $"ChangeCameraIP {_currentIp} {_currentPort} {_newIp} {_prefixLength}";
		}
	}
	#endregion

	/// <summary>
	/// Also goes under ONVIFSETUP. The text is "ARPProbe" followed by the adapter index, so adapter
	/// 2 gives "ARPProbe 2".
	/// </summary>
	internal sealed class CheckNetworkInterfaceCommand : StringCommand
	{
		private readonly int _adapterIndex;

		internal sealed override StringCommands Command { get; } = StringCommands.ONVIFSETUP;

		public CheckNetworkInterfaceCommand(int adapterIndex)
		{
			_adapterIndex = adapterIndex;
		}

		protected sealed override string GetText(int protocolVersion)
		{
			return $"ARPProbe {_adapterIndex}";
		}
	}
}
