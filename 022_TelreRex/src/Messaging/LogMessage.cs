using System.Net;
using TelreRex.Utils;

namespace TelreRex.Messaging;

/// <summary>
/// Базовый тип сообщения об событии в видеосерверной.
/// </summary>
public abstract class LogMessage : MediaPacket
{
    /// <summary>
    /// Адрес машины, осуществлявшей действие
    /// </summary>
    public IPAddress SenderAddress { get; private init; }

    /// <summary>
    /// Имя пользователя, осуществлявшего действие
    /// </summary>
    public string SenderName { get; private init; }

    /// <summary>
    /// Every message factory starts here, so timestamp, sender address and sender name always come
    /// from the entry. Being private protected, it can be used only by derived types in this
    /// assembly.
    /// </summary>
    private protected static T Create<T>(ILogEntryBase logEntry) where T : LogMessage, new()
    {
        var result = new T
        {
            Timestamp = logEntry.Timestamp,
            SenderAddress = logEntry.Address,
            SenderName = logEntry.UserName
        };

        return result;
    }
}

/// <summary>
/// Сообщение о каком-то событии, которое невозможно распарсить, в связи с его новизной или неочевидностью.
/// </summary>
public class ParseErrorLogMessage : LogMessage
{
    public int Command { get; private set; }

    public string Content { get; private set; }

    internal static ParseErrorLogMessage Create(LogEntry logEntry)
    {
        var result = Create<ParseErrorLogMessage>(logEntry);
        // The command is narrowed to a byte before being stored as an int, so in an unchecked
        // context only the low 8 bits are kept.
        result.Command = (byte)logEntry.Command;
        // Keeps the raw text so clients can still show entries that could not be read.
        result.Content = logEntry.LogText;
        return result;
    }
}

/// <summary>
/// Лог о каком-то событии неизвестного типа.
/// </summary>
public class UnknownTypeLogMessage : LogMessage
{
    public string Content { get; private set; }

    /// <summary>
    /// Chosen at compile time for entries typed as LogEntryBase&lt;string&gt;. Their data is kept
    /// as the content.
    /// </summary>
    internal static UnknownTypeLogMessage Create(LogEntryBase<string> logEntry)
    {
        var result = Create<UnknownTypeLogMessage>(logEntry);
        result.Content = logEntry.LogData;
        return result;
    }

    /// <summary>
    /// Entries without string data get empty content, never null.
    /// </summary>
    internal static UnknownTypeLogMessage Create(ILogEntryBase logEntry)
    {
        var result = Create<UnknownTypeLogMessage>(logEntry);
        result.Content = string.Empty;
        return result;
    }
}

/// <summary>
/// Лог о создании пользователя.
/// </summary>
public class CreateUserLogMessage : LogMessage
{
    public string CreatedUserName { get; private set; }

    internal static CreateUserLogMessage Create(LogEntry logEntry)
    {
        var result = Create<CreateUserLogMessage>(logEntry);
        // The whole log text is taken as the created user's name, with no parsing.
        result.CreatedUserName = logEntry.LogText;
        return result;
    }
}

/// <summary>
/// Лог об удалении пользователя.
/// </summary>
public class DeleteUserLogMessage : LogMessage
{
    public string DeletedUserName { get; private set; }

    internal static DeleteUserLogMessage Create(LogEntry logEntry)
    {
        var result = Create<DeleteUserLogMessage>(logEntry);
        // The whole log text is taken as the deleted user's name, with no parsing.
        result.DeletedUserName = logEntry.LogText;
        return result;
    }
}

/// <summary>
/// Лог о входе пользователя в систему.
/// </summary>
public class UserLoginLogMessage : LogMessage
{
    /// <summary>
    /// Not stored separately: the logged-in user is the sender of the entry.
    /// </summary>
    public string LoggedInUserName => SenderName;

    internal static UserLoginLogMessage Create(LogEntry logEntry) =>
        Create<UserLoginLogMessage>(logEntry);
}

/// <summary>
/// Лог о выходе пользователя из системы.
/// </summary>
public class UserLogoutLogMessage : LogMessage
{
    /// <summary>
    /// Not stored separately: the logged-out user is the sender of the entry.
    /// </summary>
    public string LoggedOutUserName => SenderName;

    internal static UserLogoutLogMessage Create(LogEntry logEntry) =>
        Create<UserLogoutLogMessage>(logEntry);
}

/// <summary>
/// Базовый класс сообщения о событии, связанном с одной из IP-камер.
/// </summary>
public abstract class CameraLogMessage : LogMessage
{
    /// <summary>
    /// All camera messages pass through here, so the channel is always set from the parsed index.
    /// </summary>
    private protected static T Create<T>(LogEntry logEntry, int channelID) where T : CameraLogMessage, new()
    {
        var result = Create<T>(logEntry);
        // Narrowed to a byte. In an unchecked context 300 becomes 44 and -1 becomes 255.
        result.ChannelID = (byte)channelID;
        return result;
    }
}

/// <summary>
/// Лог об изменении параметров IP-камеры: разрешения, ip-адреса, QP, FPS, формата, изменении PTZ-параметров.
/// </summary>
public class CameraSettingsChangeLogMessage : CameraLogMessage
{
    internal static CameraSettingsChangeLogMessage Create(LogEntry logEntry, int channelID) =>
        Create<CameraSettingsChangeLogMessage>(logEntry, channelID);
}

/// <summary>
/// Лог об изменении PTZ-параметра IP-камеры через протокол ONVIF: по сути такое сообение или о том,
/// что камера перешла на протокол ONVIF, или о параметре PTZ.
/// </summary>
public class CameraOnvifControlLogMessage : CameraLogMessage
{
    internal static CameraOnvifControlLogMessage Create(LogEntry logEntry, int channelID) =>
        Create<CameraOnvifControlLogMessage>(logEntry, channelID);
}

/// <summary>
/// Лог об обнаружении потери сигнала на IP-камере.
/// </summary>
public class SignalLostLogMessage : CameraLogMessage
{
    internal static SignalLostLogMessage Create(LogEntry logEntry, int channelID)
    {
        var result = Create<SignalLostLogMessage>(logEntry, channelID);
        // Only signal loss sets an alarm type. The restore message leaves Alarm unset.
        result.Alarm = AlarmType.SignalLost;
        return result;
    }
}

/// <summary>
/// Лог об обнаружении восстановленного сигнала на IP-камере.
/// </summary>
public class SignalRestoreLogMessage : CameraLogMessage
{
    internal static SignalRestoreLogMessage Create(LogEntry logEntry, int channelID) =>
        Create<SignalRestoreLogMessage>(logEntry, channelID);
}

/// <summary>
/// Лог о подключении к IP-видеокамере.
/// </summary>
public class ConnectIpCameraLogMessage : CameraLogMessage
{
    internal static ConnectIpCameraLogMessage Create(LogEntry logEntry, int channelID) =>
        Create<ConnectIpCameraLogMessage>(logEntry, channelID);
}

/// <summary>
/// Лог об отключении от IP-видеокамеры.
/// </summary>
public class DisconnectIpCameraLogMessage : CameraLogMessage
{
    internal static DisconnectIpCameraLogMessage Create(LogEntry logEntry, int channelID) =>
        Create<DisconnectIpCameraLogMessage>(logEntry, channelID);
}

/// <summary>
/// Лог о смене режима расширенного управления IP-камерой.
/// </summary>
public class PtzControlLogMessage : CameraLogMessage
{
    internal static PtzControlLogMessage Create(LogEntry logEntry, int channelID) =>
        Create<PtzControlLogMessage>(logEntry, channelID);
}

/// <summary>
/// Лог об изменении настроек аудиовхода IP-камеры
/// </summary>
public class CameraAudioSettingsChangeLogMessage : CameraLogMessage
{
    internal static CameraAudioSettingsChangeLogMessage Create(LogEntry logEntry, int channelID) =>
        Create<CameraAudioSettingsChangeLogMessage>(logEntry, channelID);
}

/// <summary>
/// Лог об включении записи с IP-камеры.
/// </summary>
public class CameraEnabledLogMessage : CameraLogMessage
{
    internal static CameraEnabledLogMessage Create(LogEntry logEntry, int channelID) =>
        Create<CameraEnabledLogMessage>(logEntry, channelID);
}

/// <summary>
/// Лог о выключении записи с IP-камеры.
/// </summary>
public class CameraDisabledLogMessage : CameraLogMessage
{
    internal static CameraDisabledLogMessage Create(LogEntry logEntry, int channelID) =>
        Create<CameraDisabledLogMessage>(logEntry, channelID);
}

/// <summary>
/// Лог о вызове события.
/// </summary>
public class EventRaiseLogMessage : LogMessage
{
    /// <summary>
    /// Идентификатор события, если распознан.
    /// </summary>
    public int EventId { get; private set; }

    internal static EventRaiseLogMessage Create(LogEntry logEntry)
    {
        var result = Create<EventRaiseLogMessage>(logEntry);

        // -1 marks an event whose number could not be read, and it stays so unless parsing
        // succeeds.
        result.EventId = -1;

        var tokenizer = new StringTokenizer(logEntry.LogText);
        // The text before the first '[' must be exactly "event.", and a number must follow it.
        if (tokenizer.GetTokenOrReminder('[') == "event.")
        {
            var tryParse = tokenizer.TryGetNumber();
            if (tryParse is {})
            {
                result.EventId = tryParse.Value;
            }
        }

        return result;
    }
}

/// <summary>
/// Лог о сбросе буферов хранилища на диск.
/// </summary>
public class StorageFlushLogMessage : LogMessage
{
    internal static StorageFlushLogMessage Create(LogEntry logEntry) =>
        Create<StorageFlushLogMessage>(logEntry);
}

/// <summary>
/// Лог об ошибке получения данных с IP-камеры.
/// </summary>
public abstract class IPCamErrorLogMessage : CameraLogMessage
{
    /// <summary>
    /// Адрес соединения.
    /// </summary>
    public string IpAddress { get; private set; }

    /// <summary>
    /// Порт назначения.
    /// </summary>
    public int? Port { get; private set; }

    /// <summary>
    /// Поток, по которому произошла ошибка.
    /// </summary>
    public CamStream CamStream { get; private set; }

    /// <summary>
    /// Layers stream, address and port on the camera factory, so every IP camera error also carries
    /// a channel.
    /// </summary>
    private protected static T Create<T>(
        LogEntry logEntry,
        int channelID,
        CamStream camStream,
        string ipAddress,
        int? port) where T : IPCamErrorLogMessage, new()
    {
        var result = Create<T>(logEntry, channelID);
        result.CamStream = camStream;
        result.IpAddress = ipAddress;
        // Null when the port could not be parsed from the address.
        result.Port = port;
        return result;
    }
}

/// <summary>
/// Лог о каком-то событии, связанном с IP-камерами, но непонятном.
/// </summary>
public class UnknownIpCamErrorLogMessage : IPCamErrorLogMessage
{
    /// <summary>
    /// Описание проишествия.
    /// </summary>
    public string Description { get; private set; }

    internal static UnknownIpCamErrorLogMessage Create(
        LogEntry logEntry,
        int channelID,
        CamStream camStream,
        string description,
        string ipAddress,
        int? port)
    {
        var result = Create<UnknownIpCamErrorLogMessage>(logEntry, channelID, camStream, ipAddress, port);
        result.Description = description;
        return result;
    }
}

/// <summary>
/// Лог об ошибке получения данных с IP-камеры: истекло время таймаута камеры.
/// </summary>
public class TimeoutIPCamErrorLogMessage : IPCamErrorLogMessage
{
    /// <summary>
    /// Время таймаута.
    /// </summary>
    public int? Timeout { get; private set; }

    internal static TimeoutIPCamErrorLogMessage Create(
        LogEntry logEntry,
        int channelID,
        CamStream camStream,
        int? timeout,
        string ipAddress,
        int? port)
    {
        var result = Create<TimeoutIPCamErrorLogMessage>(logEntry, channelID, camStream, ipAddress, port);
        // Null for setup timeouts and when no number followed the reason.
        result.Timeout = timeout;
        return result;
    }
}

/// <summary>
/// Лог об ошибке получения данных с IP-камеры: показалось, что такой большой кадр прислать нельзя.
/// </summary>
public class TooLargeFrameIPCamErrorLogMessage : IPCamErrorLogMessage
{
    /// <summary>
    /// Размер кадра в байтах.
    /// </summary>
    public int? FrameSize { get; private set; }

    internal static TooLargeFrameIPCamErrorLogMessage Create(
        LogEntry logEntry,
        int channelID,
        CamStream camStream,
        int? frameSize,
        string ipAddress,
        int? port)
    {
        var result = Create<TooLargeFrameIPCamErrorLogMessage>(logEntry, channelID, camStream, ipAddress, port);
        // Null when no size followed the reason.
        result.FrameSize = frameSize;
        return result;
    }
}

/// <summary>
/// Ошибка камеры: она прислала код ошибки в HTML-ответе.
/// </summary>
public class HtmlResponseIPCamErrorLogMessage : IPCamErrorLogMessage
{
    /// <summary>
    /// Код сгенерированной ошибки.
    /// </summary>
    public int? ErrorCode { get; private set; }

    internal static HtmlResponseIPCamErrorLogMessage Create(
        LogEntry logEntry,
        int channelID,
        CamStream camStream,
        int? errorCode,
        string ipAddress,
        int? port)
    {
        var result = Create<HtmlResponseIPCamErrorLogMessage>(logEntry, channelID, camStream, ipAddress, port);
        // Null when no code followed the reason.
        result.ErrorCode = errorCode;
        return result;
    }
}

/// <summary>
/// Ошибка с IP-камерой: произошла ошибка выполнения команды PTZ.
/// </summary>
public class PtzOperationIPCamErrorLogMessage : IPCamErrorLogMessage
{
    /// <summary>
    /// Описание ошибки.
    /// </summary>
    public string Content { get; private set; }

    /// <summary>
    /// Код сгенерированной ошибки.
    /// </summary>
    public int? ErrorCode { get; private set; }

    internal static PtzOperationIPCamErrorLogMessage Create(
        LogEntry logEntry,
        int channelID,
        CamStream camStream,
        string desc,
        int? errorCode,
        string ipAddress,
        int? port)
    {
        var result = Create<PtzOperationIPCamErrorLogMessage>(logEntry, channelID, camStream, ipAddress, port);
        // Two tokens joined by a single space.
        result.Content = desc;
        result.ErrorCode = errorCode;
        return result;
    }
}

/// <summary>
/// Сообщение об ошибке: не могу создать сокет.
/// </summary>
public class SocketCreationIPCamErrorLogMessage : IPCamErrorLogMessage
{
    internal static SocketCreationIPCamErrorLogMessage Create(
        LogEntry logEntry,
        int channelID,
        CamStream camStream,
        string ipAddress,
        int? port) =>
        Create<SocketCreationIPCamErrorLogMessage>(logEntry, channelID, camStream, ipAddress, port);
}
