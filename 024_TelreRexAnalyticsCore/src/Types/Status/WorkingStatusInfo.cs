namespace TelreRex.Analytics.Core.Types;

/// <summary>
/// A channel's health and, unless it is fine, why.
/// </summary>
public class WorkingStatusInfo
{
    public WorkingStatus Status { get; init; }

    public StatusCause? Cause { get; init; }

    public static WorkingStatusInfo Success() => new() { Status = WorkingStatus.Success };

    public static WorkingStatusInfo Warning(StatusCause cause) => new() { Status = WorkingStatus.Warning, Cause = cause };

    public static WorkingStatusInfo Failed(StatusCause cause) => new() { Status = WorkingStatus.Failed, Cause = cause };
}
