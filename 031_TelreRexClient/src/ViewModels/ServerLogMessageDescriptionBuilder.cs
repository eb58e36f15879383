/*
 * Turns server log messages into localized, human-readable descriptions for the client's event
 * log. BuildDescription dispatches on the concrete message type and hands camera messages and
 * user-action messages to CaseCameraLogMessage and CaseUserActionLogMessage. Those helpers resolve
 * channel names, GPIO pin names and macro names through the two delegates passed to the
 * constructor. Macro lists are fetched once per server and kept in a concurrent cache. Most
 * branches only fill a localized format string. The GPIO, IP-camera error and player-report
 * branches assemble their text piece by piece.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using TelreRex.Client.Localization;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.SDK;
using TelreRex.UICommon.Collections;

namespace TelreRex.Client.ViewModels;

public class ServerLogMessageDescriptionBuilder
{
	/// <summary>
	/// Required lookup from a marker to the live channel. It returns null for channels the client
	/// does not know, and every caller then falls back to the marker's own text.
	/// </summary>
	private readonly Func<Marker, IServerChannel?> _findChannel;
	/// <summary>
	/// Factory for a server's macro list. GetEventName calls it through the cache below, so it runs
	/// at most once per server unless two threads race on the first lookup.
	/// </summary>
	private readonly Func<Marker, IReadOnlyList<IAutomationUserEvent>?> _getMacrosList;
	/// <summary>
	/// Per-server cache of macro lists. A null list is stored as well, so a server without macros
	/// never triggers another fetch.
	/// </summary>
	private readonly ConcurrentDictionary<Marker, IReadOnlyList<IAutomationUserEvent>?> _macrosMap = new ConcurrentDictionary<Marker, IReadOnlyList<IAutomationUserEvent>?>();
	
	public ServerLogMessageDescriptionBuilder(Func<Marker, IServerChannel?> findChannel, Func<Marker, IReadOnlyList<IAutomationUserEvent>?> getMacrosList)
	{
		// Only the channel lookup is checked here; the macro factory is stored as given.
		_findChannel = findChannel ?? throw new ArgumentNullException(nameof(findChannel));
		_getMacrosList = getMacrosList;
	}

	/// <summary>
	/// The caller supplies its own camera-name formatter, which is used for most camera and
	/// user-action texts. A few camera branches use this class's BuildCamName instead. A message
	/// type that no case matches yields an empty string.
	/// </summary>
	public string BuildDescription(LogMessage logMessage, Func<Marker, string> buildCamName)
	{
		switch (logMessage)
		{
			case CameraLogMessage msg: // Сообщенияе о канале камеры
				return CaseCameraLogMessage(msg, msg.Source, buildCamName);
			
			case UserActionLogMessage msg: // Собыимие типа: Действие пользователя.
				return CaseUserActionLogMessage(msg, buildCamName);
			
			case CreateUserLogMessage msg: // Создан пользователь.
				return string.Format(Language.Event_CreateUserLogMessage, msg.CreatedUserName);
			
			case DeleteUserLogMessage msg: // Удалён пользователь.
				return string.Format(Language.Event_DeleteUserLogMessage, msg.DeletedUserName);
			
			case ParseErrorLogMessage msg: // Некорректное событие.
				return string.Format(Language.Event_ParseErrorLogMessage, msg.Content);

			case UnknownTypeLogMessage msg:
				// The raw content goes only to the trace output; the user sees a fixed localized
				// text.
				Trace.WriteLine("UnknownTypeLogMessage. Content: " + msg.Content);
				return Language.Event_UnknownTypeLogMessage;
			
			case StorageFlushLogMessage:
				return Language.Event_StorageFlushLogMessage;

			case UserSecuritySettingsChangedMessage msg:
				return string.Format(Language.Event_UserSecuritySettingsChangedMessage, msg.UserName);

			case UserSettingsChangedMessage msg:
				return string.Format(Language.Event_UserSettingsChangedMessage, msg.UserName);

			case UnknownUserSettingsChangedMessage:
				return Language.Event_UnknownUserSettingsChangedMessage;
			
			case ServerAccessSettingsChangedLogMessage:
				return Language.Event_ServerAccessSettingsChangedLogMessage;

			case ServerTimezonesSettingsChangedLogMessage:
				return Language.Event_ServerTimezonesSettingsChangedLogMessage;

			case ServerNetworkSettingsChangedLogMessage:
				return Language.Event_ServerNetworkSettingsChangedLogMessage;

			case ServerRS232SettingsChangedLogMessage:
				return Language.Event_ServerRS232SettingsChangedLogMessage;

			case ServerSomeSettingsChangedLogMessage:
				return Language.Event_ServerSomeSettingsChangedLogMessage;

			case ServerTimeSettingsChangedLogMessage msg:
				// When the offset is unknown, only a generic text is shown.
				if (!msg.TimeDifference.HasValue) return Language.Event_ServerTimeSettingsChangedLogMessage;
				// Duration() strips the sign, so the template alone shows the direction. An offset
				// of -00:05:00 selects the backward template and prints 00:05:00. An offset of
				// exactly zero is not greater than zero, so it also takes the backward template.
				return string.Format(msg.TimeDifference > TimeSpan.Zero
					                     ? Language.Event_ServerTimeSettingsChangedForwardLogMessage
					                     : Language.Event_ServerTimeSettingsChangedBackwardLogMessage,
				                     msg.TimeDifference.Value.Duration());
			case HddSataLogMessage sataLogMessage:
			{
				// An empty model list makes every set mask bit print as SATAn, counted from 1.
				return CaseHddSataLogMessage(sataLogMessage, Array.Empty<string>());
			}
			
			case HddSmartLogMessage smartLogMessage:
			{
				return CaseHddSmartLogMessage(smartLogMessage, Array.Empty<string>());
			}
			
			case MountDiskLogMessage msg:
				// Disk indexes are zero-based, so index 0 is shown as disk 1, the same numbering
				// as the SATAn names.
				return string.Format(Language.Event_MountDiskLogMessage, msg.DiskIndex + 1);
			
			case UnmountDiskLogMessage msg:
				return string.Format(Language.Event_UnmountDiskLogMessage, msg.DiskIndex + 1);
			
			case ServerStartedLogMessage:
				return Language.Event_ServerStartedLogMessage;

			case RestartLogMessage:
				return Language.Event_ServerRestartedLogMessage;
			
			case TemporarySettingsLogMessage msg:
				// The wrapped message is described by a recursive call. Its first letter is
				// lowered so it reads on after the prefix, e.g. "Camera X enabled" becomes "camera
				// X enabled".
				return Language.Event_TemporarySettingPrefix +" "+ ToLowerFirstLetter(BuildDescription(msg.LogMessage, buildCamName));
			
			case HddFailLogMessage hddFailLogMessage:
				return CaseHddFailLogMessage(hddFailLogMessage);
			
			case HddRestoreLogMessage hddRestoreLogMessage:
				return CaseHddRestoreLogMessage(hddRestoreLogMessage);
			
			case OnvifCamerasMasterStartedLogMessage:
				return Language.Event_OnvifCamerasMasterStartedMessage;
			
			case OnvifCamerasConflictResolverStartedLogMessage:
				return Language.Event_OnvifCamerasConflictResolverStartedMessage;
			
			case OnvifCamerasConflictCreatorStartedLogMessage:
				return Language.Event_OnvifCamerasConflictCreatorStartedMessage;
			
			case ChangeCameraIPLogMessage msg:
				return CaseChangeCameraIPLogMessage(msg);
			
			case AccessDeniedLogMessage:
				return Language.Event_AccessDeniedLogMessage;
			
			case ReadConfigurationLogMessage:
				return Language.Event_ReadConfigurationLogMessage;
			
			case UnknownOnvifCamerasLogMessage msg:
				// The command and its arguments are quoted together, separated by a single space.
				return $"{Language.Event_UnknownOnvifCamerasEventMessage} '{msg.Command} {msg.Arguments}'";
			default:
				return string.Empty;
		}
	}

	private static string CaseChangeCameraIPLogMessage(ChangeCameraIPLogMessage msg)
	{
		return string.Format(Language.Event_ChangeCameraIPMessage, msg.SourceIp, msg.Port, msg.DestIp);
	}

	/// <summary>
	/// A missing or empty model gives the bare localized text; otherwise the model is appended in
	/// single quotes.
	/// </summary>
	public static string CaseHddRestoreLogMessage(HddRestoreLogMessage hddRestoreLogMessage)
	{
		if (string.IsNullOrEmpty(hddRestoreLogMessage.Model))
			return Language.Event_HddRestoreMessage;
		return Language.Event_HddRestoreMessage + " '" + hddRestoreLogMessage.Model + "'";
	}

	public static string CaseHddFailLogMessage(HddFailLogMessage hddFailLogMessage)
	{
		if (string.IsNullOrEmpty(hddFailLogMessage.Model))
			return Language.Event_HddFailMessage;
		return Language.Event_HddFailMessage + " '" + hddFailLogMessage.Model + "'";
	}

	/// <summary>
	/// Models are matched to mask bits by index, and bits beyond the list are named SATAn.
	/// </summary>
	public string CaseHddSmartLogMessage(HddSmartLogMessage smartLogMessage, IReadOnlyList<string>? models)
	{
		return string.Format(Language.Event_HddSmartLogMessage, GetEnabledDisksDescription(smartLogMessage.Mask, models));
	}
	
	public string CaseHddSataLogMessage(HddSataLogMessage sataLogMessage, IReadOnlyList<string>? models)
	{
		return string.Format(Language.Event_HddSataLogMessage, GetEnabledDisksDescription(sataLogMessage.Mask, models));
	}

	/// <summary>
	/// Uses invariant casing so the result does not depend on the current culture. Empty strings
	/// and strings that already start lower-case come back unchanged.
	/// </summary>
	private static string ToLowerFirstLetter(string str)
	{
		if (string.IsNullOrEmpty(str) || char.IsLower(str, 0))
			return str;
		return char.ToLowerInvariant(str[0]) + str.Substring(1);
	}
	
	/// <returns> строка с перечисленными дисками, которые активированы в маске. Например: "SATA1, SATA2" </returns>
	private static string GetEnabledDisksDescription(BitArray disksMask, IReadOnlyList<string>? models)
	{
		var sb = new StringBuilder();
		
		// An index outside the models list falls back to "SATAn" with disks counted from 1, as mount
		// and unmount messages count them, so a short or null list still names every disk.
		string GetModelName(int i)
		{
			// Модели получаются с сервера.
			// Однако сервер в старых версиях моделей не отправляет и там всегда SATAn.
			if (i < 0 || models == null || i >= models.Count)
				return $"SATA{i + 1}";
			return models[i];
		}
		
		// Bits are appended in index order, each followed by ", ", and the trailing separator is
		// trimmed. A mask with bits 0 and 2 set and no models gives "SATA1, SATA3"; an empty mask
		// gives "".
		for (int diskIndex = 0; diskIndex < disksMask.Length; diskIndex++)
			if (disksMask[diskIndex])
				sb.Append(GetModelName(diskIndex)).Append(", ");
		return sb.ToString().TrimEnd(',', ' ');
	}
	
	/// <summary>
	/// Most cases only format the caller's camera name into a localized template. The GPIO, IP
	/// error and output-pin cases look the channel up themselves to reach its pins or its stored
	/// name.
	/// </summary>
	private string CaseCameraLogMessage(CameraLogMessage msg, Marker camMarker, Func<Marker, string> buildCamName)
	{
		switch (msg)
		{
			case ConnectIpCameraLogMessage:
				return string.Format(Language.Event_ConnectIpCameraLogMessage, buildCamName(camMarker));
			
			case DisconnectIpCameraLogMessage:
				return string.Format(Language.Event_DisconnectIpCameraLogMessage, buildCamName(camMarker));

			case PtzControlLogMessage:
				return string.Format(Language.Event_PtzControlLogMessage, buildCamName(camMarker));

			case SignalLostLogMessage:
				return string.Format(Language.Event_SignalLostLogMessage, buildCamName(camMarker));

			case SignalRestoreLogMessage:
				return string.Format(Language.Event_SignalRestoreLogMessage, buildCamName(camMarker));

			case CameraSettingsChangeLogMessage:
				return string.Format(Language.Event_CameraSettingsChangeLogMessage, buildCamName(camMarker));

			case IPCameraGPIOLogMessage ipCameraGpioLogMessage:
			{
				// Pin names are taken from the channel's GPIO configuration, so a channel that is
				// not found cannot be described in detail.
				var channel = _findChannel(camMarker);
				if (channel == null)
					return string.Format(Language.SomeGPIOChanges, camMarker);
				var result = ParseGpioLogMessage(ipCameraGpioLogMessage, channel);
				if (string.IsNullOrEmpty(result))
					return null;
				return result;
			}

			case CameraOnvifControlLogMessage:
				return string.Format(Language.Event_CameraOnvifControlLogMessage, buildCamName(camMarker));

			case CameraAudioSettingsChangeLogMessage:
				return string.Format(Language.Event_CameraAudioSettingsChangeLogMessage, buildCamName(camMarker));

			case CameraEnabledLogMessage:
				return string.Format(Language.Event_CameraEnabledLogMessage, buildCamName(camMarker));

			case CameraDisabledLogMessage:
				return string.Format(Language.Event_CameraDisabledLogMessage, buildCamName(camMarker));

			case IPCamErrorLogMessage ipCamErrorLogMessage:
				// The name comes from this class's BuildCamName. It has the logged address in
				// parentheses and ":port" added only when a port is present. Without an address,
				// nothing is appended.
				return BuildIPCamErrorDescription(ipCamErrorLogMessage, BuildCamName(camMarker, ipCamErrorLogMessage.IpAddress, ipCamErrorLogMessage.Port));
			
			case IPCameraOutPinSwitchingLogMessage pinSwitchingLogMessage:
				{
					var channelName = BuildCamName(camMarker);
					var channel = _findChannel.Invoke(camMarker);
					if (channel == null)
					{
						// State false means the pin was opened and true means it was shorted; the
						// GPIO branch reads its states the same way.
						return !pinSwitchingLogMessage.State
							? string.Format(Language.PinHasBeenOpened, $"UNKNOWN PIN", channelName)
							: string.Format(Language.PinHasBeenShorted, $"UNKNOWN PIN", channelName);
					}
					// A snapshot is read so the pin list cannot change while it is indexed. An
					// index past its end gets the numbered default name.
					var outPins = channel.Gpio.OutPins.GetSnapshot();
					var outPinName = GetOutPinName(pinSwitchingLogMessage.PinIndex, outPins);
				
					return !pinSwitchingLogMessage.State
						? string.Format(Language.PinHasBeenOpened, outPinName, channelName)
						: string.Format(Language.PinHasBeenShorted, outPinName, channelName);	
				}

			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// User actions that are not matched below get a fixed Russian fallback text instead of an
	/// empty string.
	/// </summary>
	private string CaseUserActionLogMessage(UserActionLogMessage msg, Func<Marker, string> buildCamName)
	{
		switch (msg)
		{
			case SnapshotTakenLogMessage snapshotTakenLogMessage:
			{
				// The marker is built from the message's source and channel number and not from a
				// stored marker.
				string channelName = buildCamName(Marker.ForCamera(snapshotTakenLogMessage.Source, snapshotTakenLogMessage.Channel));
				return string.Format(Language.Event_SnapshotTakenLogMessage, channelName,
				                     snapshotTakenLogMessage.SnapshootTime);
			}	

			case UserActionPlayerReportMessage userActionPlayerReportMessage:
				{
					return BuildPlayerFilter(userActionPlayerReportMessage.Args, buildCamName);
				}
			
			case UserActionRtFilterMessage filter:
			{
				// The text starts with the localized channels prefix. Each channel is then named
				// in double quotes with an audio suffix if its mode has the audio flag, and a
				// closing period follows. An empty channel set prints the closed-channels text
				// instead.
				var sb = new StringBuilder(Language.Event_RtFilter_Channels);
				if (filter.Channels.Count > 0)
					sb.AppendJoin(", ", filter.Channels.Select(x => $"\"{buildCamName(x.Key)}\"{RealtimeAudioSuffix(x.Value)}"));
				else
					sb.Append(Language.CloseChannelsLogMessage);

				sb.Append('.');

				// The extra log text is added when any one of the full, bounding-box or crop modes
				// is requested.
				if (filter.ServerMode.HasFlag(RealtimeFilterServerMode.Full) || filter.ServerMode.HasFlag(RealtimeFilterServerMode.BoundingBox) || filter.ServerMode.HasFlag(RealtimeFilterServerMode.Crop))
					sb.Append(Language.Event_RtFilter_Log);

				return sb.ToString();
			}

			case UserLoginLogMessage userLoginLogMessage:
			{
				string userName = userLoginLogMessage.UserName;
				return string.Format(Language.Event_UserLoginLogMessage, userName);
			}
			
			case UserLogoutLogMessage userLogoutLogMessage:
			{
				string userName = userLogoutLogMessage.UserName;
				return string.Format(Language.Event_UserLogoutLogMessage, userName);
			}

			case EventRaiseLogMessage eventRaiseLogMessage:
			{
				// The event id is resolved against the macro list of the server that logged the
				// action.
				string name = GetEventName(eventRaiseLogMessage.EventId, msg.Source);
				return string.Format(Language.Event_EventRaiseLogMessage, name);
			}

			default:
				return "Неизвестное событие пользователя";
		}
	}

	/// <summary>
	/// The branches are checked in a fixed order: export first, then a server event search if the
	/// misc mask has motion, connected or disconnected, then an analytics search if any channel has
	/// the metadata flag, and otherwise archive viewing. The Russian ending after "канал" is picked
	/// by count, singular for exactly one channel and plural otherwise.
	/// </summary>
	private string BuildPlayerFilter(PlayerReportArgs playerReport, Func<Marker, string> buildCamName)
	{
		if (playerReport.IsExport)
		{
			var ending = playerReport.Channels.Count == 1 ? "a " : "ов: ";
			var sb = new StringBuilder($"Экспорт видео c {playerReport.RangeMin} по {playerReport.RangeMax} с канал{ending}");
			sb.AppendJoin(", ", playerReport.Channels.Select(x => $"\"{buildCamName(x.Key)}\"{PlayerAudioSuffix(x.Value)}"));
			return sb.ToString();
		}
		if (playerReport.MiscMask.HasFlag(PlayerMiscMask.Motion) || playerReport.MiscMask.HasFlag(PlayerMiscMask.Connected) || playerReport.MiscMask.HasFlag(PlayerMiscMask.Disconnected))
		{
			return $"Поиск событий сервера за период ({playerReport.RangeMin}-{playerReport.RangeMax})";
		}
		var list = playerReport.Channels.Where(x => x.Value.HasFlag(PlayerFilter.Metadata)).ToList();
		if (list.Count != 0)
		{
			// Here the count that picks the ending is the number of channels flagged for metadata.
			var ending = list.Count == 1 ? "a " : "ов: ";
			var sb = new StringBuilder("Поиск событий аналитики с канaл" + ending + " ");
			sb.AppendJoin(", ", playerReport.Channels.Select(x => $"\"{buildCamName(x.Key)}\"{PlayerAudioSuffix(x.Value)}"));
			return sb.ToString();
		}
		else
		{
			var ending = playerReport.Channels.Count == 1 ? "е " : "ах: ";

			var sb = new StringBuilder($"Просмотр архива за период ({playerReport.RangeMin}-{playerReport.RangeMax}) на канал{ending}");
			sb.AppendJoin(", ", playerReport.Channels.Select(x => $"\"{buildCamName(x.Key)}\"{PlayerAudioSuffix(x.Value)}"));
			return sb.ToString();
		}
	}

	/// <summary>
	/// Falls back to the marker's string form when the channel is unknown.
	/// </summary>
	public string BuildCamName(Marker camMarker)
	{
		var channel = _findChannel(camMarker);
		if (channel == null)
			return camMarker.ToString()!;
		return channel.Name;
	}
	
	/// <summary>
	/// Adds an address and optional port to the name. With a null address the result is just the
	/// channel name.
	/// </summary>
	private string BuildCamName(Marker camMarker, string? ipAddress, int? port)
	{
		var sb = new StringBuilder(BuildCamName(camMarker));
		if (ipAddress != null)
		{
			sb.Append(" (").Append(ipAddress);
			if (port.HasValue)
				sb.Append(':').Append(port.Value);
			sb.Append(" )");
		}

		return sb.ToString();
	}
	
	/// <summary>
	/// For IP cameras the address comes from the channel's current endpoint, not from any logged
	/// message. Other channel kinds get the plain name.
	/// </summary>
	public string BuildCamNameWithCurrentIpAddress(Marker camMarker)
	{
		var channel = _findChannel(camMarker);
		if (channel == null)
			return camMarker.ToString()!;
		if (channel is IIPCameraChannel ipChannel)
		{
			(string ipAddress, int port) = ipChannel.GetEndpoint();
			return $"{ipChannel.Name} ({ipAddress}:{port})";
		}
		return channel.Name;
	}

	/// <summary>
	/// Each case builds an inner text that ends with a period, and the final template wraps it with
	/// the channel name and stream description. A subtype that no case matches leaves the inner
	/// text empty.
	/// </summary>
	private static string BuildIPCamErrorDescription(IPCamErrorLogMessage ipCamErrorLogMessage,
	                                                 string channelName)
	{
		// Computed before the switch, so a stream value outside the four known ones throws here
		// for every error type.
		string streamDescription = GetStreamDescription(ipCamErrorLogMessage.CamStream);
		var sb = "";
		switch (ipCamErrorLogMessage)
		{
			case ConnectionFailedIPCamErrorLogMessage _:
				sb = Language.Event_ConnectionFailedIPCamErrorLogMessage;
				sb += ".";
				break;
			case FindBoundaryNotFoundIPCamErrorLogMessage _:
				sb = Language.Event_FindBoundaryNotFoundIPCamErrorLogMessage;
				sb += ".";
				break;
			case FindBoundaryOutOfRangeIPCamErrorLogMessage _:
				sb = Language.Event_FindBoundaryOutOfRangeIPCamErrorLogMessage;
				sb += ".";
				break;
			case HeaderOverflowIPCamErrorLogMessage _:
				sb = Language.Event_HeaderOverflowIPCamErrorLogMessage;
				sb += ".";
				break;
			case HtmlResponseIPCamErrorLogMessage htmlResponseIPCamErrorLogMessage:
				var htmlErrorCode = htmlResponseIPCamErrorLogMessage.ErrorCode;
				// This case and the socket, timeout and frame-size cases start their inner text
				// with the general error template. That template names the stream and channel
				// again.
				sb = string.Format(Language.IPCamErrorMessage,
				                   GetStreamName(htmlResponseIPCamErrorLogMessage.CamStream), channelName);
				if (htmlErrorCode.HasValue)
					sb += string.Format(Language.IPCamError_HtmlResponse, GetHtmlCodeDescription(htmlErrorCode.Value));
				sb += ".";
				break;
			case MediaTypeUnknownIPCamErrorLogMessage _:
				sb = Language.Event_MediaTypeUnknownIPCamErrorLogMessage;
				sb += ".";
				break;
			case PtzOperationIPCamErrorLogMessage ptzOperationIPCamErrorLogMessage:
				string content = ptzOperationIPCamErrorLogMessage.Content;
				int? errorCode = ptzOperationIPCamErrorLogMessage.ErrorCode;
				// The content and the code are each added only when present, each followed by a
				// period. With null content and code 5 the text is the prefix, ": " and "5.".
				sb = Language.Event_PtzOperationIPCamErrorLogMessage + ": ";
				if (content != null)
					sb = sb + content + ".";
				if (!errorCode.HasValue)
					break;
				sb = sb + $"{errorCode}.";
				break;
			case ReadContentLenghtOutOfRangeIPCamErrorLogMessage _:
				sb = Language.Event_ReadContentLenghtOutOfRangeIPCamErrorLogMessage;
				sb += ".";
				break;
			case SocketCreationIPCamErrorLogMessage _:
				sb = string.Format(Language.IPCamErrorMessage,
				                   GetStreamName(ipCamErrorLogMessage.CamStream), channelName) +
				     string.Format(Language.IPCamError_SocketCreation, channelName,
				                   GetStreamName(ipCamErrorLogMessage.CamStream));
				sb += ".";
				break;
			case TimeoutIPCamErrorLogMessage timeoutIPCamErrorLogMessage:
				var timeout = timeoutIPCamErrorLogMessage.Timeout;
				sb = string.Format(Language.IPCamErrorMessage,
				                   GetStreamName(timeoutIPCamErrorLogMessage.CamStream), channelName);
				if (timeout.HasValue)
					sb += timeout >= 0
						      ? string.Format(Language.IPCamError_Timeout_Secs, timeout)
						      : Language.IPCamError_Timeout;
				sb += ".";
				break;
			case TooLargeFrameIPCamErrorLogMessage tooLargeFrameIPCamErrorLogMessage:
				var frameSize = tooLargeFrameIPCamErrorLogMessage.FrameSize;
				sb = string.Format(Language.IPCamErrorMessage,
				                   GetStreamName(tooLargeFrameIPCamErrorLogMessage.CamStream), channelName);
				if (frameSize.HasValue)
					sb += string.Format(Language.IPCamError_BufferOverflow, frameSize);
				sb += ".";
				break;
			case UnknownIpCamErrorLogMessage unknownIpCamErrorLogMessage:
				sb = string.Format(Language.Event_UnknownIpCamErrorLogMessage, channelName, streamDescription,
				                   unknownIpCamErrorLogMessage.Description);
				sb += ".";
				break;
		}
		return string.Format(Language.ErorrOnChannel, channelName, streamDescription, sb);
	}

	/// <summary>
	/// Unlike GetStreamDescription, an unknown stream falls back to the primary video name instead
	/// of throwing.
	/// </summary>
	private static string GetStreamName(CamStream sourceStream)
	{
		switch (sourceStream)
		{
			case CamStream.Audio:
				return Language.CamStream_Audio;
			case CamStream.Detector:
				return Language.CamStream_Detector;
			case CamStream.PrimaryVideo:
				return Language.CamStream_PrimaryVideo;
			case CamStream.SecondaryVideo:
				return Language.CamStream_SecondaryVideo;
			default:
				return Language.CamStream_PrimaryVideo;
		}
	}

	/// <summary>
	/// Produces the text for one GPIO event. With no pins configured, it gives a generic text. With
	/// no changed bits, it describes the initial state of all pins. Otherwise it builds a text from
	/// the changed bits.
	/// </summary>
	private static string ParseGpioLogMessage(IPCameraGPIOLogMessage ipCameraGpioLogMessage, IServerChannel channel)
	{
		var inPins = channel.Gpio.InPins.GetSnapshot();
		var outPins = channel.Gpio.OutPins.GetSnapshot();
		
		if (inPins.Count == 0 && outPins.Count == 0)
			return string.Format(Language.SomeGPIOChanges, channel.Name);

		var chanelName = channel.Name;
		// The counts come from the live pin collections, while names are looked up in the
		// snapshots taken above.
		var numInputs = channel.Gpio.InPins.Count;
		var numOutputs = channel.Gpio.OutPins.Count;

		// The masks are BitArrays. Only the first bit of each per configured pin is kept, so extra
		// bits for pins the channel does not have are ignored.
		var inputsChangeMask = ipCameraGpioLogMessage.InputsChangeMask.Cast<bool>().Take(numInputs).ToArray();
		var outputsChangeMask = ipCameraGpioLogMessage.OutputsChangeMask.Cast<bool>().Take(numOutputs).ToArray();

		var inputState = ipCameraGpioLogMessage.InputsState.Cast<bool>().Take(numInputs).ToArray();
		var outputState = ipCameraGpioLogMessage.OutputsState.Cast<bool>().Take(numOutputs).ToArray();

		if (!outputsChangeMask.Any(c => c) && !inputsChangeMask.Any(c => c))
			return CreatePinsInitialStateDescription(inputState, outputState, inPins, outPins, chanelName);

		// Messages sent by "system" use the neutral shorted/opened templates. Other senders get
		// the closure/opening wording for inputs and outputs.
		var isSystemSender = ipCameraGpioLogMessage.SenderName == "system";
		var rawClosureInputTemplate = isSystemSender ? Language.PinHasBeenShorted : Language.ClosureInput;
		var rawOpeningInputTemplate = isSystemSender ? Language.PinHasBeenOpened : Language.OpeningInput;
		var rawClosureOutputTemplate = isSystemSender ? Language.PinHasBeenShorted : Language.ClosureOutput;
		var rawOpeningOutputTemplate = isSystemSender ? Language.PinHasBeenOpened : Language.OpeningOutput;
		var result = string.Empty;

		for (int i = 0; i < numInputs; i++)
		{
			if (inputsChangeMask[i])
			{
				bool state = inputState[i];
				string inputName = GetInPinName(i, inPins);
				// A set state bit means the contact is closed, or shorted; a clear bit means it is
				// open.
				result = state ? string.Format(rawClosureInputTemplate, inputName, chanelName)
					         : string.Format(rawOpeningInputTemplate, inputName, chanelName);
			}
		}

		for (int i = 0; i < numOutputs; i++)
		{
			if (outputsChangeMask[i])
			{
				bool state = outputState[i];
				string outputName = GetOutPinName(i, outPins);
				result = state ? string.Format(rawClosureOutputTemplate, outputName, chanelName)
					         : string.Format(rawOpeningOutputTemplate, outputName, chanelName);
			}
		}

		if (!string.IsNullOrEmpty(result))
			return result;

		// Reached when the loops set no text.
		return Language.SomePinsStateHasBeenChanged;
	}
	
	/// <summary>
	/// An index past the snapshot gets a numbered default name counted from 1. Index 3 with two
	/// configured pins gives the default name followed by 4.
	/// </summary>
	private static string GetInPinName(int i, IReadOnlyList<ICameraInPin> inPins)
	{
		if (i >= inPins.Count)
			return $"{Language.InPinDefaultName} {i + 1}";
		
		return inPins[i].Name;
	}
	
	private static string GetOutPinName(int i, IReadOnlyList<ICameraOutPin> outPins)
	{
		if (i >= outPins.Count)
			return $"{Language.OutPinDefaultName} {i + 1}";
		
		return outPins[i].Name;
	}
	
	/// <summary>
	/// The result is a header line, then all inputs on one line, then all outputs on the next. Each
	/// pin is quoted with its past-tense closed or open state, and pins are separated by commas.
	/// </summary>
	private static string CreatePinsInitialStateDescription(bool[] inputsState, bool[] outputsState, IReadOnlyList<ICameraInPin> inPins, IReadOnlyList<ICameraOutPin> outPins, string channelName)
	{
		var sb = new StringBuilder("Начальное состояние контактов на камере \"" + channelName + "\":");
		sb.AppendLine();
		for (int i = 0; i < inputsState.Length; i++)
		{
			if (i != 0)
				sb.Append(", ");
			sb.Append($"'{GetInPinName(i, inPins)}': {(inputsState[i] ? Language.ClosureInPast : Language.OpeningInPast)}");
		}
		
		sb.AppendLine();
		
		for (int i = 0; i < outputsState.Length; i++)
		{
			if (i != 0)
				sb.Append(", ");
			
			sb.Append($"'{GetOutPinName(i, outPins)}': {(outputsState[i] ? Language.ClosureInPast : Language.OpeningInPast)}");
		}

		return sb.ToString();
	}

	private static string GetHtmlCodeDescription(int htmlErrorCode)
	{
		// The reporter takes the code as text, so the number is converted first.
		return IPCamErrorReporter.HtmErrorCodeToMessage(htmlErrorCode.ToString());
	}

	private static string GetStreamDescription(CamStream camStream)
	{
		switch (camStream)
		{
			case CamStream.PrimaryVideo:
				return Language.StreamType_PrimaryVideo;
			case CamStream.SecondaryVideo:
				return Language.StreamType_SecondaryVideo;
			case CamStream.Audio:
				return Language.StreamType_Audio;
			case CamStream.Detector:
				return Language.StreamType_Detector;
			default:
				// Any other value throws, and BuildIPCamErrorDescription calls this before looking
				// at the error type.
				throw new ArgumentOutOfRangeException(nameof(camStream), camStream, null);
		}
	}

	private string GetEventName(int eventId, Marker server)
	{
		// A server without a macro list, or a list without this id, shows the id in brackets, e.g.
		// "[7]".
		return _macrosMap.GetOrAdd(server, _getMacrosList)?.FirstOrDefault(item => item.Id == eventId)?.Name ?? $"[{eventId}]";
	}
	/// <summary>
	/// Adds a Russian "+ sound" note when the channel mode has the audio flag, and nothing
	/// otherwise.
	/// </summary>
	internal static string RealtimeAudioSuffix(RealtimeFilterChannelMode filter) => !filter.HasFlag(RealtimeFilterChannelMode.Audio) ? "" : " + Звук";
	internal static string PlayerAudioSuffix(PlayerFilter filter) => !filter.HasFlag(PlayerFilter.Audio) ? "" : " + Звук";
}
