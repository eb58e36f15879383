/*
 * Turns raw server log entries into typed LogMessage objects. Convert and TryConvert are the entry
 * points. CreateRelevantMessageType picks a parser from the entry's command. The SET branch reads
 * LogText with one StringTokenizer, which every helper advances in turn, so the order of reads
 * decides what each helper sees. When text does not match an expected shape, the result is
 * ParseErrorLogMessage or UnknownTypeLogMessage rather than an exception. Only ParseSecurity,
 * through _serverVersion, depends on converter state; all other helpers are static.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using TelreRex.Messaging;
using TelreRex.Utils;
using JetBrains.Annotations;

namespace TelreRex.Messaging;

internal sealed class LogEntriesConverter
{
    /// <summary>
    /// Server version fixed at construction; among the methods shown, only ParseSecurity reads it.
    /// </summary>
    private readonly DominationVersion _serverVersion;

    /// <summary>
    /// One converter serves one server version, because the version-dependent branch in
    /// ParseSecurity reads this field on every call.
    /// </summary>
    public LogEntriesConverter(
        DominationVersion serverVersion)
    {
        _serverVersion = serverVersion;
    }

    /// <summary>
    /// Builds the typed message for a string log entry, then overwrites its media-packet fields:
    /// the initial timestamp is copied from the entry, and the correction, offset, key-frame index
    /// and data are reset to zero or default.
    /// </summary>
    public LogMessage Convert(
        LogEntry logEntry,
        bool serverCanSetup)
    {
        var result = CreateRelevantMessageType(logEntry, logEntry.Command, serverCanSetup);
        result.InitialTimestamp = logEntry.Timestamp;
        result.InitialCorrection = TimeSpan.Zero;
        result.FpsOrArchiveOffset = 0;
        result.KeyFrameIdx = 0;
        result.Data = default;
        return result;
    }

    public bool TryConvert(
        IUserActionLogEntry logEntry,
        bool serverCanSetup,
        [SuppressMessage("ReSharper", "ReturnValueOfPureMethodIsNotUsed")][CanBeNull][NotNullWhen(true)] out LogMessage message)
    {
        // UserActionString goes through Convert and gets the media-packet field reset; the other
        // three known types use their own Create. Any other type gives null, so the method returns
        // false.
        message = logEntry switch
        {
            UserActionString a => Convert(a, serverCanSetup),
            UserActionRtFilter a => UserActionRtFilterMessage.Create(a),
            UserActionPlayerReport a => UserActionPlayerReportMessage.Create(a),
            UserUnknownAction a => UnknownTypeLogMessage.Create(a),
            _ => null
        };

        return message is not null;
    }

    private LogMessage CreateRelevantMessageType(
        LogEntry logEntry,
        StringCommands command,
        bool serverCanSetup)
    {
        // Each command maps to exactly one message type, and any unlisted command becomes
        // UnknownTypeLogMessage. TEMPSET parses its text the same way as SET and then wraps that
        // result.
        switch (command)
        {
            case StringCommands.CREATE:
                return CreateUserLogMessage.Create(logEntry);
            case StringCommands.DELETE:
                return DeleteUserLogMessage.Create(logEntry);
            case StringCommands.LOGIN or StringCommands.LOGIN2:
                // A login whose user name is exactly "system" is reported as a server start
                // instead of a user login.
                return logEntry.UserName == "system"
                    ? ServerStartedLogMessage.Create(logEntry)
                    : UserLoginLogMessage.Create(logEntry);
            case StringCommands.EXIT:
                return UserLogoutLogMessage.Create(logEntry);
            case StringCommands.FLUSH_STORAGE:
                return StorageFlushLogMessage.Create(logEntry);
            case StringCommands.RAISE_EVENT:
                return EventRaiseLogMessage.Create(logEntry);
            case StringCommands.PTZ or StringCommands.PTZ2 or StringCommands.IPPTZ:
                return ParsePtzLog(logEntry);
            case StringCommands.SET:
                return ParseSetCommand(logEntry, serverCanSetup);
            case StringCommands.TEMPSET:
                return TemporarySettingsLogMessage.Create(ParseSetCommand(logEntry, serverCanSetup), logEntry);
            case StringCommands.HALT:
                return RestartLogMessage.Create(logEntry);
            case StringCommands.ONVIFSETUP:
                return ParseOnvifSetup(logEntry);
            case StringCommands.READCONFIGURATION:
                return ReadConfigurationLogMessage.Create(logEntry);
            default:
                return UnknownTypeLogMessage.Create(logEntry);
        }
    }

    /// <summary>
    /// Handles PTZ, PTZ2 and IPPTZ entries. Null or empty text is a parse error, and text that is a
    /// single integer is read as a channel number.
    /// </summary>
    private LogMessage ParsePtzLog(
        LogEntry logEntry)
    {
        if (string.IsNullOrEmpty(logEntry.LogText))
            return ParseErrorLogMessage.Create(logEntry);

        if (int.TryParse(logEntry.LogText, out var channel))
        {
            return PtzControlLogMessage.Create(logEntry, channel);
        }

        // Обработка команд вывода: 5 17 1
        var tokens = logEntry.LogText.Split(' ');
        // At least three space-separated integers are needed and the second must equal 17; tokens
        // after the third are ignored. For "5 17 1", channel is 5 and state 1 goes to
        // IPCameraPinCommand.TryParseStateMask. If any check fails, the entry falls through to a
        // parse error.
        if (tokens.Length > 2
            && int.TryParse(tokens[0], out channel)
            && int.TryParse(tokens[1], out var ptzCode)
            && int.TryParse(tokens[2], out var state)
            && ptzCode == 17
            && IPCameraPinCommand.TryParseStateMask(state, out var mask, out var value))
        {
            return IPCameraOutPinSwitchingLogMessage.Create(logEntry, channel, mask, value);
        }

        return ParseErrorLogMessage.Create(logEntry);
    }

    private LogMessage ParseSetCommand(LogEntry logEntry, bool serverCanSetup)
    {
        // This tokenizer is shared by every helper below, and each read consumes input, so helpers
        // must run in the order the log text is laid out.
        var tokenizer = new StringTokenizer(logEntry.LogText);

        // The first token ends at either a space or a dot and selects the settings area.
        var commandToken = tokenizer.GetTokenOrReminder(' ', '.');

        switch (commandToken)
        {
            case "signal":
                return ParseSignal(tokenizer, logEntry, serverCanSetup);

            // *.input[X]
            // В этом случае возможны разные варианты
            // 1. либо следом идёт *.settingName, в этом случае, логика немного усложняется:
            //  видеовход был выключен, и нам предлагают указать настройки.
            //  В этом случае, после подтверждения корректности формы, выставляется *.input[X], и затем проставляются параметры.
            //  В этом случае, в логах *.setting будет некоторое время идти раньше.
            //
            // 2. либо следом идёт *.enabled/*.disabled, что означает быстрое включение/выключение входа (то же самое, что и п.1 без перестановок)
            //
            // 3. либо следом идет *.onvifcamera, что означает его включение только с onvif настройками.
            case "video":
                {
                    // Both video and audio need an "input" token followed by an index, read by
                    // ParseIndex. If either is missing, the entry is a parse error.
                    if (!SkipTokens(tokenizer, "input") || !ParseIndex(tokenizer, out var camIndex))
                    {
                        return ParseErrorLogMessage.Create(logEntry);
                    }

                    var rem = tokenizer.GetReminder();
                    // Exact matches on "enabled" and "disabled" are checked before the looser
                    // Contains("onvif") test, so a remainder containing "onvif" is only a camera
                    // ONVIF message when it is neither of those two.
                    if (rem == "enabled")
                    {
                        return CameraEnabledLogMessage.Create(logEntry, camIndex);
                    }

                    if (rem == "disabled")
                    {
                        return CameraDisabledLogMessage.Create(logEntry, camIndex);
                    }

                    if (rem.Contains("onvif"))
                    {
                        return CameraOnvifControlLogMessage.Create(logEntry, camIndex);
                    }

                    return CameraSettingsChangeLogMessage.Create(logEntry, camIndex);
                }
            case "audio":
                {
                    if (!SkipTokens(tokenizer, "input") || !ParseIndex(tokenizer, out var camIndex))
                    {
                        return ParseErrorLogMessage.Create(logEntry);
                    }

                    return CameraAudioSettingsChangeLogMessage.Create(logEntry, camIndex);
                }
            case "security":
                return ParseSecurity(logEntry, tokenizer);
            case "server":
                {
                    // The server sub-key ends at '.' or '='. Keys that are not listed still
                    // produce a generic server-settings message instead of an error.
                    switch (tokenizer.GetTokenOrReminder('.', '='))
                    {
                        case "access":
                            return ServerAccessSettingsChangedLogMessage.Create(logEntry);
                        case "timeoffset":
                            return ParseTimeOffset(tokenizer, logEntry);
                        case "timezone":
                            return ServerTimezonesSettingsChangedLogMessage.Create(logEntry);
                        case "ip":
                            return ServerNetworkSettingsChangedLogMessage.Create(logEntry);
                        case "ptz":
                            return ServerRS232SettingsChangedLogMessage.Create(logEntry);
                        case "disk":
                            return ParseDisk(logEntry, tokenizer);
                        default:
                            return ServerSomeSettingsChangedLogMessage.Create(logEntry);
                    }
                }
            case "recorder":
                return ParseRecorder(logEntry, tokenizer);
            default:
                return UnknownTypeLogMessage.Create(logEntry);
        }
    }

    /// <summary>
    /// Парсинг логов об изменении настроек пользователей.
    /// </summary>
    /// <param name="logEntry">серверный лог</param>
    /// <param name="tokenizer">токенизатор лога</param>
    /// <returns>лог о событии, ассоциированный с логом</returns>
    private LogMessage ParseSecurity(
        LogEntry logEntry,
        StringTokenizer tokenizer)
    {
        // The next '.' token must be "user"; otherwise the entry is a parse error.
        if (!SkipTokens(tokenizer, "user"))
        {
            return ParseErrorLogMessage.Create(logEntry);
        }

        // When TelreRexServerFeatures.Bugs.UsersWrongIndexes is true for this server version, the
        // user name is not read at all and a generic unknown-user settings message is returned.
        if (TelreRexServerFeatures.Bugs.UsersWrongIndexes(_serverVersion))
        {
            return UnknownUserSettingsChangedMessage.Create(logEntry);
        }

        // Square brackets around the user name are trimmed, so "[admin]" becomes "admin". A name
        // that is empty after trimming is a parse error.
        var userName = tokenizer.GetTokenOrReminder('.').Trim('[', ']');

        if (string.IsNullOrEmpty(userName))
        {
            return ParseErrorLogMessage.Create(logEntry);
        }

        switch (tokenizer.GetTokenOrReminder('.'))
        {
            // Only the "accesslevel" and "deny" keys count as security changes; any other key is a
            // plain user-settings change.
            case "accesslevel":
            case "deny":
                return UserSecuritySettingsChangedMessage.Create(logEntry, userName);
            default:
                return UserSettingsChangedMessage.Create(logEntry, userName);
        }
    }

    private static LogMessage ParseRecorder(
        LogEntry logEntry,
        StringTokenizer tokenizer)
    {
        // Expects a "storage" token, then a key ending at '=', then a number. Only "enabled" and
        // "smart" with a parsed number produce a message; every other shape, including a missing
        // number, ends in a parse error.
        if (tokenizer.TryGetToken('.') == "storage")
        {
            var stateOrSmart = tokenizer.TryGetToken('=');
            var number = tokenizer.TryGetNumber();

            if (number is { })
            {
                if (stateOrSmart == "enabled")
                {
                    return HddSataLogMessage.Create(logEntry, number.Value);
                }

                if (stateOrSmart == "smart")
                {
                    return HddSmartLogMessage.Create(logEntry, number.Value);
                }
            }
        }

        return ParseErrorLogMessage.Create(logEntry);
    }

    private static LogMessage ParseDisk(LogEntry logEntry, StringTokenizer tokenizer)
    {
        // After the disk index, the remainder must be exactly "mount" or "umount". Any other text,
        // or an index that is not an int, is a parse error.
        if (ParseIndex(tokenizer, out var diskIndex))
        {
            var mountOrUnmount = tokenizer.GetReminder();
            var mount = mountOrUnmount == "mount";
            var unmount = mountOrUnmount == "umount";

            if (mount)
            {
                return MountDiskLogMessage.Create(logEntry, diskIndex);
            }

            if (unmount)
            {
                return UnmountDiskLogMessage.Create(logEntry, diskIndex);
            }
        }

        return ParseErrorLogMessage.Create(logEntry);
    }

    private static LogMessage ParseTimeOffset(StringTokenizer tokenizer, LogEntry logEntry)
    {
        // An empty remainder means the offset change carries no values, so the message gets a null
        // difference.
        if (tokenizer.IsDone)
        {
            return ServerTimeSettingsChangedLogMessage.Create(logEntry, null);
        }

        var timeOffset = tokenizer.TryGetNumber();

        if (timeOffset is null)
        {
            return ParseErrorLogMessage.Create(logEntry);
        }

        // Leading spaces are trimmed before the comparison, so the key may follow the first number
        // after a space.
        if (tokenizer.TryGetToken('=').TrimStart(' ') != "oldtimeoffset")
        {
            // Сообщение неизвестно
            return ParseErrorLogMessage.Create(logEntry);
        }

        var lastTimeOffset = tokenizer.TryGetNumber();

        if (lastTimeOffset is null)
        {
            return ParseErrorLogMessage.Create(logEntry);
        }

        // The message stores the new offset minus the old one. For example, 180 with oldtimeoffset
        // 120 gives 60.
        return ServerTimeSettingsChangedLogMessage.Create(logEntry, timeOffset.Value - lastTimeOffset.Value);
    }

    /// <summary>
    /// Consumes one '.' token per expected value, in order, and stops at the first mismatch; the
    /// mismatching token has already been consumed by then. With no expected values it returns
    /// true.
    /// </summary>
    private static bool SkipTokens(StringTokenizer tokenizer, params string[] tokensToSkip)
    {
        foreach (var tokenToSkip in tokensToSkip)
        {
            if (tokenizer.TryGetToken('.') != tokenToSkip)
            {
                return false;
            }
        }

        return true;
    }

    private static bool ParseIndex(
        StringTokenizer tokenizer,
        out int index)
    {
        // Square brackets are trimmed before parsing, so "[3]" and "3" both give 3. The token is
        // consumed whether or not it parses.
        return int.TryParse(tokenizer.GetTokenOrReminder('.').Trim('[', ']'), out index);
    }

    private static LogMessage ParseSignal(StringTokenizer tokenizer, LogEntry logEntry, bool serverCanSetup)
    {
        // The signal kind is the token before '='. Each branch then reads the rest of the text in
        // its own layout.
        var signalTypeStr = tokenizer.TryGetToken('=');
        switch (signalTypeStr)
        {
            case "ipcam":
                return ParseIpCam(tokenizer, logEntry);
            case "nosignal":
                var chandel0ID = tokenizer.TryGetNumber();
                if (chandel0ID == null)
                    return ParseErrorLogMessage.Create(logEntry);

                return SignalLostLogMessage.Create(logEntry, chandel0ID.Value);
            case "detector":
                var channelID = tokenizer.TryGetNumber();
                if (channelID == null)
                    return ParseErrorLogMessage.Create(logEntry);

                // Only a remainder of exactly "=0" after the channel number means the signal was
                // restored. Any other remainder makes the entry an unknown type.
                return tokenizer.GetReminder() == "=0"
                    ? SignalRestoreLogMessage.Create(logEntry, channelID.Value)
                    : UnknownTypeLogMessage.Create(logEntry);
            case "camIO":
                return ParseCamGPIO(logEntry, tokenizer);
            case "hddfail":
                // The HDD details in the remainder are kept only when serverCanSetup is true;
                // otherwise an empty string is passed.
                return HddFailLogMessage.Create(logEntry, serverCanSetup ? tokenizer.GetReminder() : string.Empty);
            case "hddrestore":
                return HddRestoreLogMessage.Create(logEntry, serverCanSetup ? tokenizer.GetReminder() : string.Empty);
            case "access":
                return ParseSignalAccess(tokenizer, logEntry);
            default:
                return UnknownTypeLogMessage.Create(logEntry);
        }
    }

    private static LogMessage ParseSignalAccess(StringTokenizer tokenizer, LogEntry logEntry)
    {
        // Only "denied" is recognized. After it comes an address token, then free text that
        // becomes the reason.
        var tok = tokenizer.GetToken(' ');
        if (tok == "denied")
        {
            var ipaddr = new StringTokenizer(tokenizer.GetToken(' '));
            var reason = tokenizer.GetReminder();

            // The address token is split at ':' into a host part and a port number. The port is
            // whatever TryGetNumber returns, which may be null.
            var ipAddress = ipaddr.GetToken(':');
            var port = ipaddr.TryGetNumber();

            return AccessDeniedLogMessage.Create(logEntry, ipAddress, port, reason);
        }

        return UnknownTypeLogMessage.Create(logEntry);
    }

    private static LogMessage ParseCamGPIO(LogEntry logEntry, StringTokenizer tokenizer)
    {
        int timer, pinValues, pinsIn, pinsOut, pinsIoCtl;
        // Five space-separated integers are required in this order. The last one may be the end of
        // the text, so it is read with GetTokenOrReminder.
        if (int.TryParse(tokenizer.TryGetToken(' '), out timer) && // Timer usage
            int.TryParse(tokenizer.TryGetToken(' '), out pinValues) && // Pin Values (initial)
            int.TryParse(tokenizer.TryGetToken(' '), out pinsIn) && // Input Pins
            int.TryParse(tokenizer.TryGetToken(' '), out pinsOut) && // Output Pins
            int.TryParse(tokenizer.GetTokenOrReminder(' '), out pinsIoCtl))
        { // IOCTL Pins
            // Each mask becomes a BitArray over BitConverter.GetBytes, so it holds 32 bits in the
            // machine's byte order. On a little-endian machine, pinsIn 5 sets bits 0 and 2.
            return IPCameraGPIOLogMessage.Create(
                logEntry,
                timer,
                new BitArray(System.BitConverter.GetBytes(pinValues)),
                new BitArray(System.BitConverter.GetBytes(pinsIn)),
                new BitArray(System.BitConverter.GetBytes(pinsOut)),
                new BitArray(System.BitConverter.GetBytes(pinsIoCtl)));
        }

        return ParseErrorLogMessage.Create(logEntry);
    }

    private static LogMessage ParseIpCam(StringTokenizer tokenizer, LogEntry logEntry)
    {
        // The camera index must come first as a space-separated integer; otherwise the entry is a
        // parse error.
        if (!int.TryParse(tokenizer.TryGetToken(' '), out var camIndex))
        {
            return ParseErrorLogMessage.Create(logEntry);
        }

        string connectOrDisconnect;
        // Any number of "ptz" tokens before the action word are skipped, so "ptz ptz connect" is
        // still read as a connect.
        do
        {
            connectOrDisconnect = tokenizer.GetTokenOrReminder(' ');
        } while (connectOrDisconnect == "ptz");
        switch (connectOrDisconnect)
        {
            case "connect":
                return ConnectIpCameraLogMessage.Create(logEntry, camIndex);
            case "disconnect":
                return DisconnectIpCameraLogMessage.Create(logEntry, camIndex);
            case "IPCAM_ERROR":
                return построитьОписание_IPCAM_ERROR(tokenizer, logEntry, camIndex);
            default:
                return UnknownTypeLogMessage.Create(logEntry);
        }
    }

    private static LogMessage построитьОписание_IPCAM_ERROR(
        StringTokenizer tokenizer,
        LogEntry logEntry,
        int camIndex)
    {
        // The address token is split at ':' into host, port and media number. A port that is not
        // an int becomes null, and a missing media number maps to PrimaryVideo.
        var addrTok = tokenizer.TryGetToken(' ');
        if (string.IsNullOrEmpty(addrTok))
        {
            return ParseErrorLogMessage.Create(logEntry);
        }

        StringTokenizer addrTokenizer = new StringTokenizer(addrTok);
        var ipAddress = addrTokenizer.TryGetToken(':');
        var port = int.TryParse(addrTokenizer.GetTokenOrReminder(':'), out var p) ? (int?)p : null;
        var mediaType = ParseCamStream(addrTokenizer.TryGetNumber());

        return ParseIPCamErrorReason(tokenizer, logEntry, camIndex, mediaType, ipAddress, port);
    }

    /// <summary>
    /// Media number 5 maps to Audio and 10 to SecondaryVideo. No number maps to PrimaryVideo, and
    /// any other number maps to Detector.
    /// </summary>
    private static CamStream ParseCamStream(int? mediaType) =>
        mediaType switch
        {
            null => CamStream.PrimaryVideo,
            5 => CamStream.Audio,
            10 => CamStream.SecondaryVideo,
            _ => CamStream.Detector
        };

    private static LogMessage ParseIPCamErrorReason(
        StringTokenizer tokenizer,
        LogEntry logEntry,
        int camIndex,
        CamStream camStream,
        string ipAddress,
        int? port)
    {
        // Reasons written with a trailing colon ("SetupTimeOut:", "timeout:") carry no number, so
        // their timeout is null. The bare timeout, length and HTML reasons try to read a following
        // number.
        var errReason = tokenizer.TryGetToken(' ');
        switch (errReason)
        {
            case "IFrameTimeOut":
            case "TimeOut":
                return TimeoutIPCamErrorLogMessage.Create(logEntry, camIndex, camStream, tokenizer.TryGetNumber(), ipAddress, port);
            case "SetupTimeOut:":
            case "timeout:":
                return TimeoutIPCamErrorLogMessage.Create(logEntry, camIndex, camStream, null, ipAddress, port);
            case "JPG_Length_out_of_range":
                return TooLargeFrameIPCamErrorLogMessage.Create(logEntry, camIndex, camStream, tokenizer.TryGetNumber(), ipAddress, port);
            case "HTML_RESPONSE_ERROR":
                return HtmlResponseIPCamErrorLogMessage.Create(logEntry, camIndex, camStream, tokenizer.TryGetNumber(), ipAddress, port);
            case "PTZ":
                // The PTZ description is the next two space-separated tokens joined by a space,
                // followed by an optional numeric error code.
                var ptzContent = tokenizer.TryGetToken(' ') + " " + tokenizer.TryGetToken(' ');
                var ptzError = tokenizer.TryGetNumber();
                return PtzOperationIPCamErrorLogMessage.Create(logEntry, camIndex, camStream, ptzContent, ptzError, ipAddress, port);
            case "Socket_creation":
                return SocketCreationIPCamErrorLogMessage.Create(logEntry, camIndex, camStream, ipAddress, port);
            case "Connection_failed":
                return ConnectionFailedIPCamErrorLogMessage.Create(logEntry, camIndex, camStream, ipAddress, port);
            case "HDR_overflow":
                return HeaderOverflowIPCamErrorLogMessage.Create(logEntry, camIndex, camStream, ipAddress, port);
            case "FIND_BOUNDARY_out_of_range":
                return FindBoundaryOutOfRangeIPCamErrorLogMessage.Create(logEntry, camIndex, camStream, ipAddress, port);
            case "FIND_BOUNDARY_not_found":
                return FindBoundaryNotFoundIPCamErrorLogMessage.Create(logEntry, camIndex, camStream, ipAddress, port);
            case "READ_CONTENT_LENGTH_out_of_range":
                return ReadContentLenghtOutOfRangeIPCamErrorLogMessage.Create(logEntry, camIndex, camStream, ipAddress, port);
            case "media_type_unknown":
                return MediaTypeUnknownIPCamErrorLogMessage.Create(logEntry, camIndex, camStream, ipAddress, port);
            default:
                // For an unrecognized reason, the reason word and the remaining text are joined
                // with a space and kept as the description, so no detail is lost.
                return UnknownIpCamErrorLogMessage.Create(logEntry, camIndex, camStream, errReason + " " + tokenizer.GetReminder(), ipAddress, port);
        }
    }

    private static LogMessage ParseOnvifSetup(LogEntry logEntry)
    {
        // ONVIF setup text is tokenized separately from the SET path. Its first space-separated
        // word picks the case.
        var tokenizer = new StringTokenizer(logEntry.LogText);
        var conf = tokenizer.GetTokenOrReminder(' ');
        switch (conf)
        {
            case "Master":
                return OnvifCamerasMasterStartedLogMessage.Create(logEntry);
            case "ConflictResolve":
                return OnvifCamerasConflictResolverStartedLogMessage.Create(logEntry);
            case "ConflictMake":
                return OnvifCamerasConflictCreatorStartedLogMessage.Create(logEntry);
            case "ChangeCameraIP":
                {
                    // ChangeCameraIP expects old host, old port, new host and new port as
                    // space-separated fields, in that order. A port that does not parse as an int
                    // is recorded as -1.
                    var oldServer = tokenizer.GetTokenOrReminder(' ');
                    if (!int.TryParse(tokenizer.GetTokenOrReminder(' '), out var oldPort))
                    {
                        oldPort = -1;
                    }

                    var newServer = tokenizer.GetTokenOrReminder(' ');
                    if (!int.TryParse(tokenizer.GetTokenOrReminder(' '), out var newPort))
                    {
                        newPort = -1;
                    }

                    return ChangeCameraIPLogMessage.Create(logEntry, oldServer, oldPort, newServer, newPort);
                }
            default:
                // For an unknown ONVIF setup word, the word and the rest of the text are kept
                // separately in the message.
                return UnknownOnvifCamerasLogMessage.Create(logEntry, conf, tokenizer.GetReminder());
        }
    }
}
