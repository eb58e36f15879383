using TelreRex.Integrations.PercoWeb.Interfaces;

namespace TelreRex.Integrations.PercoWeb.Reporters;

/// <summary>
/// The errors of one task: its reporter adds them, its caller reads them.
/// </summary>
public class ErrorsContainer : IErrorsCollector, IErrorsContainer
{
    private readonly List<ErrorDescription> _errors = [];

    public void Add(ErrorDescription errorDescription)
    {
        lock (_errors)
            _errors.Add(errorDescription);
    }

    public IReadOnlyList<ErrorDescription> GetErrors()
    {
        lock (_errors)
            return [.. _errors];
    }
}
