/*
 * Turns one received packet body into a message object, chosen by packet type. Video and audio
 * frame types, plus Reply, Event and Motion, go to three sub-processors that live as long as the
 * instance. Each other listed type is parsed by constructing its message class or calling a static
 * factory on the body. None and any unlisted type give null, so callers must check the result.
 */
using JetBrains.Annotations;
using TelreRex.Archive;
using TelreRex.Utils;

namespace TelreRex
{
	internal class PacketProcessor
	{
		public PacketProcessor()
		{

		}

		[CanBeNull]
		public TelreRexMessage Process(PacketType packetType, [NotNull] byte[] body)
		{
			switch(packetType)
			{
				// These video frame types share one image processor, which receives the packet
				// type along with the body so it can tell them apart.
				case PacketType.TelreRexPicture:
				case PacketType.Jpeg:
				case PacketType.HikvisionKeyFrame:
				case PacketType.HikvisionDeltaFrame:
				case PacketType.H264KeyFrame:
				case PacketType.H264DeltaFrame:
				case PacketType.DahuaOldKeyFrame:
				case PacketType.DahuaOldDeltaFrame:
				case PacketType.DahuaOldInvertedKeyFrame:
				case PacketType.H264SubKeyFrame:
				case PacketType.H264SubDeltaFrame:
				case PacketType.DahuaNewKeyFrame:
				case PacketType.DahuaNewDeltaFrame:
				case PacketType.H264OneDeltaPacket:
				case PacketType.H264OneSubDeltaPacket:
				case PacketType.H265KeyFrame:
				case PacketType.H265DeltaFrame:
				case PacketType.H265SubKeyFrame:
				case PacketType.H265SubDeltaFrame:
				case PacketType.H265OneDeltaPacket:
				case PacketType.H265OneSubDeltaPacket:
					return _imageProcessor.Process(packetType, body);

				// Each listed audio frame kind goes to the same audio processor.
				case PacketType.GsmAudioFrame:
				case PacketType.HikvisionAudioFrame:
				case PacketType.RtspAudioFrame:
				case PacketType.DahuaAudioFrame:
					return _audioProcessor.Process(packetType, body);

				// Reply, Event and Motion share the text processor, while MotionGraph below is
				// parsed separately.
				case PacketType.Reply:
				case PacketType.Event:
				case PacketType.Motion:
					return _textProcessor.Process(packetType, body);

				case PacketType.MotionGraph:
					return new MotionGraph(body);

				case PacketType.Log:
					return new LogEntry(body);

				case PacketType.HardwareEvent:
					return new ConnectedHardwareEvent(body);

				case PacketType.Detector:
					return new DetectorSettingsMessage(body);

				case PacketType.Onvif:
					return new OnvifMessage(body);

				case PacketType.DiskInfo:
					return new DiskInfoMessage(body);

				case PacketType.ArecaInfo:
					return new ArecaInfoMessage(body);

				case PacketType.PTZ3:
					return new AnalogPTZMessage(body);

				case PacketType.ClientList:
					return new ConnectiedClientsMessage(body);

				case PacketType.UplinkInfo:
					return new UplinkMessage(body);

				case PacketType.VideoAnalytics:
					return new VideoAnalyticsMessage(body);

				case PacketType.PlayerPos:
					return new PlayerPositionMessage(body);

				case PacketType.MacrosList:
					return new MacrosListMessage(body);

				case PacketType.Macros:
					return new MacrosMessage(body);

				case PacketType.EventList:
					return new EventListMessage(body);

				case PacketType.Carno:
					return new CarPlateMessage(body);

				case PacketType.SDKCommand:
					return new SDKCommandMessage(body);

				// Each archive message class has one factory per version, and the packet type
				// alone chooses Version1 or Version2.
				case PacketType.DaysList:
					return ArchiveDaysMessage.Version1(body);
				case PacketType.DaysList2:
					return ArchiveDaysMessage.Version2(body);
				case PacketType.DayList:
					return ArchiveTimesMessage.Version1(body);
				case PacketType.DayList2:
					return ArchiveTimesMessage.Version2(body);
				case PacketType.UserMsg:
					return new UserMessage(body);

				// None and unknown types fall through to the null return instead of throwing.
				case PacketType.None:
				default:
					break;

			}
			return null;
		}

		/// <summary>
		/// The processors are created once per PacketProcessor and reused for every packet it
		/// handles.
		/// </summary>
		private readonly IPacketProcessor _audioProcessor = new AudioPacketProcessor();
		private readonly IPacketProcessor _imageProcessor = new ImagePacketProcessor();
		private readonly IPacketProcessor _textProcessor = new TextMessageProcessor();

	}
}
