namespace TelreRex.Analytics.Core.Types;

public enum WorkingStatus
{
    Success,
    Warning,
    Failed
}
