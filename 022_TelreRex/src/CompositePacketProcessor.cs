/*
 * Turns a received packet's type and body into a typed message. Process routes media packets to
 * the image or audio processor, reply, event and motion text to the text processor, and most other
 * types straight to a message constructor that parses the body. String, binary and user-action
 * packets go through small decoders that look at the first byte or command value. Any type not
 * listed, and any command those decoders don't handle, yields null, so callers must treat null as
 * a packet with no message.
 */
using System;
using TelreRex.Archive;
using TelreRex.Utils;

namespace TelreRex
{
    internal class CompositePacketProcessor : IPacketProcessor
    {
        /// <summary>
        /// One instance of each sub-processor is created per composite and reused for every packet
        /// of its kind.
        /// </summary>
        private readonly IPacketProcessor _audioProcessor = new AudioPacketProcessor();
        private readonly IPacketProcessor _imageProcessor = new ImagePacketProcessor();
        private readonly IPacketProcessor _textProcessor = new TextMessageProcessor();


        public TelreRexMessage Process(PacketType packetType, byte[] body)
        {
            // PacketType is matched exactly; a value with no case here falls to default and
            // returns null.
            switch (packetType)
            {
                case PacketType.HikvisionKeyFrame:
                case PacketType.HikvisionDeltaFrame:
                case PacketType.DahuaOldKeyFrame:
                case PacketType.DahuaOldDeltaFrame:
                case PacketType.DahuaOldInvertedKeyFrame:
                case PacketType.DahuaNewKeyFrame:
                case PacketType.DahuaNewDeltaFrame:
                case PacketType.H264KeyFrame:
                case PacketType.H264DeltaFrame:
                case PacketType.H264SubKeyFrame:
                case PacketType.H264SubDeltaFrame:
                case PacketType.H264OneDeltaPacket:
                case PacketType.H264OneSubDeltaPacket:
                case PacketType.H265KeyFrame:
                case PacketType.H265DeltaFrame:
                case PacketType.H265SubKeyFrame:
                case PacketType.H265SubDeltaFrame:
                case PacketType.H265OneDeltaPacket:
                case PacketType.H265OneSubDeltaPacket:
                case PacketType.Jpeg:
                case PacketType.TelreRexPicture:
                    // All video codecs, JPEG and the picture type share one image processor, which
                    // is passed packetType as well as the body.
                    return _imageProcessor.Process(packetType, body);
                case PacketType.GsmAudioFrame:
                case PacketType.HikvisionAudioFrame:
                case PacketType.RtspAudioFrame:
                case PacketType.DahuaAudioFrame:
                    return _audioProcessor.Process(packetType, body);

                case PacketType.Reply:
                case PacketType.Event:
                case PacketType.Motion:
                    return _textProcessor.Process(packetType, body);

                case PacketType.Log:
                    return new LogEntry(body);
                case PacketType.HardwareEvent:
                    return new ConnectedHardwareEvent(body);
                case PacketType.Detector:
                    return new DetectorSettingsMessage(body);
                case PacketType.Onvif:
                    return new OnvifMessage(body);

                // None is handled like StringCommand: the first byte is the command code and the
                // rest is its argument text, so the body must hold at least one byte since body[0]
                // is read unconditionally.
                case PacketType.None:
                case PacketType.StringCommand:
                {
                    var command = (StringCommands) body[0];
                    // For a body of 5 bytes, the text covers bytes 1 through 4, leaving out the
                    // command byte.
                    var args = TelreRexEncoding.Instance.GetString(body, 1, body.Length - 1);
                    return ProcessStringCommand(command, args);
                }

                case PacketType.BinaryCommand:
                    // ArraySegment views the bytes after the command code without copying the
                    // array.
                    return ProcessBinaryCommands((BinaryCommands) body[0], new ArraySegment<byte>(body, 1, body.Length - 1));

                case PacketType.DiskInfo:
                    return new DiskInfoMessage(body);
                case PacketType.ArecaInfo:
                    return new ArecaInfoMessage(body);

                case PacketType.MotionGraph:
                    return new MotionGraph(body);
                case PacketType.UserAction:
                    return ProcessUserAction(body);
                case PacketType.PTZ3:
                    return new AnalogPTZMessage(body);
                case PacketType.ClientList:
                    return new ConnectedClientsMessage(body);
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
                case PacketType.CarNo:
                    return new CarPlateMessage(body);
                case PacketType.SDKCommand:
                    return new SDKCommandMessage(body);

                case PacketType.DaysList:
                case PacketType.DaysList2:
                case PacketType.DaysList3:
                    return new ArchiveDaysMessage(packetType, body);
                case PacketType.DayList:
                case PacketType.DayList2:
                case PacketType.DayList3:
                    return new ArchiveTimesMessage(packetType, body);
                case PacketType.UserMsg:
                    return new UserMessage(body);

                case PacketType.AllSettings:
                    // AllSettings goes through CaseAllSettings so that a parse failure becomes a
                    // message instead of an exception.
                    return CaseAllSettings(body);
                case PacketType.CamStat:
                    return new CameraStatistics(body);

                case PacketType.OnvifPTZPresets:
                    // These three pass the whole body decoded as text, with no command byte
                    // stripped.
                    return new PTZPresets(TelreRexEncoding.Instance.GetString(body));
                case PacketType.OnvifDiscoveryCamList:
                    return new DiscoveredOnvifCameras(TelreRexEncoding.Instance.GetString(body));
                case PacketType.PingResult:
                    return new ScanFreeIpResult(TelreRexEncoding.Instance.GetString(body));

                default:
                    return null;
            }
        }

        /// <summary>
        /// Splits user actions by the command value read from the body: 0 to 127 are string
        /// actions, larger values map onto BinaryCommands after subtracting 128.
        /// </summary>
        private static TelreRexMessage ProcessUserAction(byte[] body)
        {
            var actionKind = LogEntryBase<int>.ReadCommand(body);
            if (actionKind <= 127)
            {
                return new UserActionString(body);
            }

            // For example, an action kind of 130 becomes BinaryCommands value 2; kinds other than
            // the two handled below produce UserUnknownAction rather than null.
            var kind = (BinaryCommands)(actionKind - 127 - 1);
            switch (kind)
            {
                case BinaryCommands.RT_FILTER:
                    return new UserActionRtFilter(body);
                case BinaryCommands.PLAYER_REPORT:
                    return new UserActionPlayerReport(body);

                default:
                    return new UserUnknownAction(body);
            }
        }

        /// <summary>
        /// Only REGISTER_UPLINK_SIGNED is recognised; any other command, or a body that TryCreate
        /// rejects, returns null.
        /// </summary>
        private static TelreRexMessage ProcessBinaryCommands(BinaryCommands command, ArraySegment<byte> body)
        {
            if (command == BinaryCommands.REGISTER_UPLINK_SIGNED)
            {
                if (RegisterUplinkSignedMessage.TryCreate(body, out var typedMessage))
                {
                    return typedMessage;
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Only REGISTER_UPLINK yields a message, built from the argument text; every other string
        /// command returns null.
        /// </summary>
        private TelreRexMessage ProcessStringCommand(StringCommands command, string args)
        {
            return command == StringCommands.REGISTER_UPLINK
                ? new RegisterUplinkMessage(args)
                : null;
        }

        /// <summary>
        /// Decodes the body as text, then tries to parse it; any exception from AllSettingsMessage
        /// is caught and returned inside CorruptedAllSettingsMessage together with the raw text, so
        /// parse failures do not escape Process.
        /// </summary>
        private TelreRexMessage CaseAllSettings(byte[] body)
        {
            var data = TelreRexEncoding.Instance.GetString(body);
            try
            {
                return new AllSettingsMessage(data);
            }
            catch (Exception ex)
            {
                return new CorruptedAllSettingsMessage(data, ex);
            }
        }
    }
}
