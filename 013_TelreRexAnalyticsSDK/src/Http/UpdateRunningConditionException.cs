namespace TelreRex.Analytics.SDK.Http;

/// <summary>
/// The server refused to change a person-checkpoint condition while its session runs.
/// </summary>
[Serializable]
public class UpdateRunningConditionException : Exception
{
    public UpdateRunningConditionException() { }
    public UpdateRunningConditionException(string message) : base(message) { }
    public UpdateRunningConditionException(string message, Exception inner) : base(message, inner) { }
}
