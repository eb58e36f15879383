/*
 * Enumerations for the view model layer: settings areas, causes for an unavailable module,
 * measurement units, event storage, migration detail, channel import, user roles and connection
 * states. The unit and option enums carry Russian Description labels for display.
 */
using System.ComponentModel;

namespace ConfigGUI.ViewModel;

/// <summary>
/// The explicit byte values 0 to 7 pin each area's number, so reordering the members does not
/// change them.
/// </summary>
public enum AnalyticsAreaType : byte
{
    Common=0,
    Source=1,
    Analize=2,
    Automatic=3,
    Switch=4,
    Statistic=5,
    ChannelsGroups=6,
    Services=7,
}

public enum CauseAnalyticsModule
{
    None,
    Source3DNotSupported,
    PlatformNotSupported,
    ProcessorNotSupported,
}

/// <summary>
/// Like AreaUnit and VolumeUnit, the units run from smallest to largest. The underlying values 0 to
/// 3 are positions, not scale factors.
/// </summary>
public enum DistanceUnit
{
    [Description("мм")]
    Mm,
    [Description("см")]
    Sm,
    [Description("дц")]
    Dcm,
    [Description("м")]
    M,
}

public enum AreaUnit
{
    [Description("мм²")]
    Mm2,
    [Description("см²")]
    Sm2,
    [Description("дц²")]
    Dcm2,
    [Description("м²")]
    M2
}

public enum VolumeUnit
{
    [Description("мм³")]
    Mm3,
    [Description("см³")]
    Sm3,
    [Description("литр")]
    Li,
    [Description("м³")]
    M3
}

public enum StorageEventOptions : byte
{
    [Description("Не сохранять")]
    NotStore = 0x00,
    [Description("Только информация")]
    Store = 0x01,
    [Description("Информация и кадр")]
    StoreScene = 0x02
}

public enum MigrationDetailType
{
    None,
    Face,
}

public enum ChannelsImportStrategy
{
    [Description("Копировать с заменой")]
    Replace,
    [Description("Добавить к существующим")]
    Append,
    [Description("Удалить существующие каналы")]
    RemoveExisted,
}

public enum GroupRole : byte
{
    Admin,
    Operator,
    User,
    OperatorDb
}

/// <summary>
/// Covers both the main connection states and, from WebSocketOpen onward, the websocket states in
/// one enum.
/// </summary>
public enum ConnectionStatusType : byte
{
    Ok,
    Connecting,
    ServerNotConnected,
    NoVideoSignal,
    CameraTurnOff,
    SourceNotSetup,
    ServerTurnOff,
    WebSocketOpen,
    WebSocketClosed,
    WebSocketAborted,
}
