namespace TelreRex.Analytics.Core.Diagnostic;

/// <summary>
/// Reads the diagnostic trees of the objects registered with it, each time anew.
/// </summary>
public sealed class DiagnosticMonitor : IDiagnosticMonitor
{
    private readonly List<object> _roots = new();

    public void Register(object root)
    {
        lock (_roots)
            _roots.Add(root ?? throw new ArgumentNullException(nameof(root)));
    }

    public IEnumerable<IDiagnosticInfo> GetDiagnostic()
    {
        object[] roots;
        lock (_roots)
            roots = _roots.ToArray();
        return roots.Select(DiagnosticInfo.Create).ToArray();
    }
}
