namespace TelreRex.Enterprise.SDK.Models;

/// <summary>
/// Groups the local security shapes. The read record always carries all five flags; the update
/// request uses nullable flags, where null leaves that setting unchanged, so false and unset stay
/// distinct.
/// </summary>
public static class LocalSecurityApi
{
    /// <summary>
    /// 本地安全设置
    /// </summary>
    /// <param name="PutWatermark">添加水印</param>
    /// <param name="ForbidSnapshots">禁止视频截图</param>
    /// <param name="ForbidArchiveExport">禁止录像导出</param>
    /// <param name="ForbidReports">禁止报表查看</param>
    /// <param name="ForbidSettings">禁止参数设置</param>
    public record LocalSecurity(
        bool PutWatermark,
        bool ForbidSnapshots,
        bool ForbidArchiveExport,
        bool ForbidReports,
        bool ForbidSettings
    );

    /// <summary>
    /// 本地安全设置更新请求
    /// </summary>
    /// <param name="PutWatermark">添加水印</param>
    /// <param name="ForbidSnapshots">禁止视频截图</param>
    /// <param name="ForbidArchiveExport">禁止录像导出</param>
    /// <param name="ForbidReports">禁止报表查看</param>
    /// <param name="ForbidSettings">禁止参数设置</param>
    public record LocalSecurityUpdateRequest(
        bool? PutWatermark,
        bool? ForbidSnapshots,
        bool? ForbidArchiveExport,
        bool? ForbidReports,
        bool? ForbidSettings
    );
}
