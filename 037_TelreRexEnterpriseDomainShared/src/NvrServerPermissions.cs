namespace TelreRex.Enterprise.Domain.Shared;

/// <summary>
///     Permission for any NVR server REST-API, as <see cref="AnalyticsServerPermissions"/> is for analytics servers
/// </summary>
[Flags]
public enum NvrServerPermissions
{
    None = 0,
    User = 1 << 0,
    Operator = 1 << 1,
    Admin = 1 << 2
}
