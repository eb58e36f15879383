using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace TelreRex.Logging;

/// <summary>
/// The client's log: every message goes to "app.log" in the start's log directory, warnings and
/// errors also to "errors.log", and to the providers added later (the debug console). In debug
/// mode the debug level is written too, and the errors log is opened at exit if it holds anything.
/// </summary>
public sealed class TelreRexLogSystem : ILoggerFactory
{
    private readonly LoggerFactory _factory;
    private readonly FileLoggerProvider _fileProvider;
    private readonly bool _isDebug;

    public TelreRexLogSystem(string logDirectory, bool isDebug)
    {
        _isDebug = isDebug;
        Directory.CreateDirectory(logDirectory);
        _fileProvider = new FileLoggerProvider(logDirectory, isDebug ? LogLevel.Debug : LogLevel.Information);
        _factory = new LoggerFactory([_fileProvider]);
    }

    public ILogger CreateLogger(string categoryName) => _factory.CreateLogger(categoryName);

    public void AddProvider(ILoggerProvider provider) => _factory.AddProvider(provider);

    public void OpenErrorsLogIfNeed()
    {
        if (!_isDebug || !_fileProvider.HasErrors)
        {
            return;
        }

        _fileProvider.Flush();
        Process.Start(new ProcessStartInfo(_fileProvider.ErrorsPath) { UseShellExecute = true });
    }

    public void Dispose()
    {
        _factory.Dispose();
    }

    private sealed class FileLoggerProvider : ILoggerProvider
    {
        private readonly object _sync = new();
        private readonly StreamWriter _all;
        private readonly StreamWriter _errors;
        private readonly LogLevel _minLevel;

        public FileLoggerProvider(string directory, LogLevel minLevel)
        {
            _minLevel = minLevel;
            ErrorsPath = Path.Combine(directory, "errors.log");
            _all = new StreamWriter(Path.Combine(directory, "app.log"), append: true) { AutoFlush = true };
            _errors = new StreamWriter(ErrorsPath, append: true) { AutoFlush = true };
        }

        public string ErrorsPath { get; }

        public bool HasErrors { get; private set; }

        public ILogger CreateLogger(string categoryName) => new FileLogger(this, categoryName);

        public void Flush()
        {
            lock (_sync)
            {
                _all.Flush();
                _errors.Flush();
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                _all.Dispose();
                _errors.Dispose();
            }
        }

        private void Write(LogLevel level, string category, string message)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {category}: {message}";
            lock (_sync)
            {
                _all.WriteLine(line);
                if (level >= LogLevel.Warning)
                {
                    HasErrors = true;
                    _errors.WriteLine(line);
                }
            }
        }

        private sealed class FileLogger(FileLoggerProvider provider, string category) : ILogger
        {
            public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

            public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None && logLevel >= provider._minLevel;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
            {
                if (!IsEnabled(logLevel))
                {
                    return;
                }

                var message = formatter(state, exception);
                provider.Write(logLevel, category, exception is null ? message : $"{message}{Environment.NewLine}{exception}");
            }
        }
    }
}
