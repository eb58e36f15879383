/*
 * Classifies server log messages as Info, Warning or Unknown by their runtime type. Detect sends
 * camera messages to a separate camera-specific table and checks every other message against a
 * general table. A type that is not listed in the table it reaches gets Unknown, and so does null.
 * No state is kept, so each call depends only on the message passed in.
 */
namespace TelreRex.Client.ViewModels;

using TelreRex.Client.SDK;

public static class ServerLogMessageSeverityDetector
{
    public static AppEventSeverity Detect(LogMessage logMessage)
    {
        // Camera messages are settled here and never reach the general switch below. A new camera
        // message type therefore has to be added to CaseCameraLogMessage, or it will come out as
        // Unknown.
        if (logMessage is CameraLogMessage camLogMsg)
        {
            return CaseCameraLogMessage(camLogMsg);
        }

        // Arms are tried from top to bottom and the first matching type wins, so if one listed
        // type derives from another, the earlier arm decides. A null message fails every type
        // pattern and reaches the discard arm, which returns Unknown.
        return logMessage switch
        {
#pragma warning disable S1854
            CreateUserLogMessage _ => AppEventSeverity.Info,
            DeleteUserLogMessage _ => AppEventSeverity.Info,
            EventRaiseLogMessage _ => AppEventSeverity.Info,
            StorageFlushLogMessage _ => AppEventSeverity.Info,
            UserLoginLogMessage _ => AppEventSeverity.Info,
            UserLogoutLogMessage _ => AppEventSeverity.Info,
            UserSecuritySettingsChangedMessage _ => AppEventSeverity.Info,
            UserSettingsChangedMessage _ => AppEventSeverity.Info,
            UnknownUserSettingsChangedMessage _ => AppEventSeverity.Info,
            ServerAccessSettingsChangedLogMessage _ => AppEventSeverity.Info,
            ServerTimezonesSettingsChangedLogMessage _ => AppEventSeverity.Info,
            ServerNetworkSettingsChangedLogMessage _ => AppEventSeverity.Info,
            ServerRS232SettingsChangedLogMessage _ => AppEventSeverity.Info,
            ServerSomeSettingsChangedLogMessage _ => AppEventSeverity.Info,
            ServerTimeSettingsChangedLogMessage _ => AppEventSeverity.Info,
            MountDiskLogMessage _ => AppEventSeverity.Info,
            UnmountDiskLogMessage _ => AppEventSeverity.Info,
            ServerStartedLogMessage _ => AppEventSeverity.Info,
            RestartLogMessage _ => AppEventSeverity.Info,
            TemporarySettingsLogMessage _ => AppEventSeverity.Info,
            HddRestoreLogMessage _ => AppEventSeverity.Info,
            OnvifCamerasMasterStartedLogMessage _ => AppEventSeverity.Info,
            OnvifCamerasConflictResolverStartedLogMessage _ => AppEventSeverity.Info,
            OnvifCamerasConflictCreatorStartedLogMessage _ => AppEventSeverity.Info,
            ChangeCameraIPLogMessage _ => AppEventSeverity.Info,
            AccessDeniedLogMessage _ => AppEventSeverity.Info,
            ReadConfigurationLogMessage _ => AppEventSeverity.Info,
            UserActionRtFilterMessage _ => AppEventSeverity.Info,
            UserActionLogMessage _ => AppEventSeverity.Info,
#pragma warning restore S1854

            ParseErrorLogMessage _ => AppEventSeverity.Warning,
            UnknownTypeLogMessage _ => AppEventSeverity.Warning,
            HddSataLogMessage _ => AppEventSeverity.Warning,
            HddSmartLogMessage _ => AppEventSeverity.Warning,
            HddFailLogMessage _ => AppEventSeverity.Warning,
            UnknownOnvifCamerasLogMessage _ => AppEventSeverity.Warning,

            _ => AppEventSeverity.Unknown
        };
    }

    /// <summary>
    /// Uses the same first-match rule as Detect. For example, a DisconnectIpCameraLogMessage passed
    /// in from Detect matches its arm and returns Warning, while a camera type that is not listed
    /// returns Unknown.
    /// </summary>
    private static AppEventSeverity CaseCameraLogMessage(CameraLogMessage msg)
    {
        return msg switch
        {
#pragma warning disable S1854
            ConnectIpCameraLogMessage _ => AppEventSeverity.Info,
            PtzControlLogMessage _ => AppEventSeverity.Info,
            SignalRestoreLogMessage _ => AppEventSeverity.Info,
            CameraSettingsChangeLogMessage _ => AppEventSeverity.Info,
            IPCameraGPIOLogMessage _ => AppEventSeverity.Info,
            CameraOnvifControlLogMessage _ => AppEventSeverity.Info,
            CameraAudioSettingsChangeLogMessage _ => AppEventSeverity.Info,
            CameraEnabledLogMessage _ => AppEventSeverity.Info,
            IPCameraOutPinSwitchingLogMessage _ => AppEventSeverity.Info,
#pragma warning restore S1854

            DisconnectIpCameraLogMessage _ => AppEventSeverity.Warning,
            SignalLostLogMessage _ => AppEventSeverity.Warning,
            IPCamErrorLogMessage _ => AppEventSeverity.Warning,
            CameraDisabledLogMessage _ => AppEventSeverity.Warning,

            _ => AppEventSeverity.Unknown
        };
    }
}
