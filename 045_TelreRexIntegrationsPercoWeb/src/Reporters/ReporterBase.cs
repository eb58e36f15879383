using TelreRex.Integrations.PercoWeb.Interfaces;

namespace TelreRex.Integrations.PercoWeb.Reporters;

/// <summary>
/// Base of every reporter: Add logs a message and hands it, with its HTTP status, to the errors
/// collector; Log only logs. Disposing the reporter closes its log scope.
/// </summary>
public abstract class ReporterBase(ILogger logger, IErrorsCollector errorsCollector, IDisposable? logScope) : IDisposable
{
    protected void Add(string error, LogLevel logLevel) => Add(error, null, 0, logLevel);

    protected void Add(string error, Exception? exception, LogLevel logLevel) => Add(error, exception, 0, logLevel);

    protected void Add(string error, int statusCode, LogLevel logLevel) => Add(error, null, statusCode, logLevel);

    protected void Add(string error, Exception? exception, int statusCode, LogLevel logLevel)
    {
        logger.Log(logLevel, exception, "{Error}", error);
        errorsCollector.Add(new ErrorDescription(error, statusCode));
    }

    protected void Log(string message, LogLevel logLevel) => logger.Log(logLevel, "{Message}", message);

    public void Dispose() => logScope?.Dispose();
}
