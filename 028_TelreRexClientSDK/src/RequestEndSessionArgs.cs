namespace TelreRex.Client.SDK;

/// <summary>
/// Asks the handlers whether the session may end; a handler that objects calls Cancel with why.
/// </summary>
public sealed class RequestEndSessionArgs
{
    private readonly List<string> _reasons = new();

    public bool IsCanceled => _reasons.Count > 0;

    public IReadOnlyList<string> Reasons => _reasons;

    public void Cancel(string reason) => _reasons.Add(reason);
}
