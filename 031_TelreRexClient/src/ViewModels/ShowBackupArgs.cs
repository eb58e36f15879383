using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Client.ViewModels;

/// <summary>
/// 显示回放参数
/// </summary>
/// <param name="ChannelId">设备通道ID</param>
/// <param name="Range">时间范围</param>
public record ShowBackupArgs(ChannelId<VideoServerId> ChannelId, TimeRange Range);
