/*
 * Buffers log lines in a concurrent queue and writes them to a text file from a background loop
 * that wakes every ShrinkPeriod, so Write does not touch the disk. The first Write starts that
 * loop, and Dispose disposes the lifetime whose token both the loop and manual flushes observe,
 * then closes the writer. When logging is disabled at construction, no file is opened and Write,
 * FlushManualAsync and Dispose return at once. MeasureToken times a using block and writes its
 * label with the elapsed milliseconds when disposed.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.UICommon;

public class ShrinkFileLogger : IDisposable
{
    public bool LogEnabled { get; set; }

    public TimeSpan ShrinkPeriod { get; set; } = TimeSpan.FromSeconds(1);

    /// <summary>
    /// WriteLineAsync adds its own newline, so the default separator yields one blank line between
    /// flushed batches.
    /// </summary>
    public string SeparatorLine { get; set; } = Environment.NewLine;

    public bool LogTime { get; set; } = true;

    public class MeasureToken : IDisposable
    {
        private readonly Stopwatch _stopwatch = new();

        private ShrinkFileLogger AssignedLogger { get; }

        private string Text { get; set; }

        internal MeasureToken(ShrinkFileLogger assignedLogger, string text)
        {
            AssignedLogger = assignedLogger ?? throw new ArgumentNullException(nameof(assignedLogger));
            Text           = text;

            _stopwatch.Start();
        }

        public void WriteAfter(string text)
        {
            // Lets text known only after timing starts still appear in the final line.
            Text += text;
        }

        public void Dispose()
        {
            try
            {
                _stopwatch.Stop();
                // Goes through Write, so it gets the timestamp prefix; exceptions such as
                // ObjectDisposedException after the logger is disposed are swallowed.
                AssignedLogger.Write($"{Text}: {_stopwatch.ElapsedMilliseconds:F3}");
            }
            catch (Exception)
            {
                // suppress exceptions on dispose
            }
        }
    }

    private readonly Lifetime _lifetime = new();

    private static ShrinkFileLogger? _logger;

    public static void Log(string text)
    {
        // The shared instance is created on the first call and reused afterwards.
        _logger ??= new ShrinkFileLogger("!!!LOG.txt", false, true) { LogTime = true, ShrinkPeriod = TimeSpan.FromSeconds(1) };

        _logger.Write(text);
    }

    /// <summary>
    /// Filled by Write from any thread and drained by FlushAsync.
    /// </summary>
    private readonly ConcurrentQueue<string> _buffer = new();
    /// <summary>
    /// Stays null when logging is disabled at construction.
    /// </summary>
    private readonly StreamWriter            _stream;

    public ShrinkFileLogger(string logFilePath, bool enabled = false, bool append = false)
    {
        if (logFilePath == null)
        {
            throw new ArgumentNullException(nameof(logFilePath));
        }

        LogEnabled = enabled;

        if (!LogEnabled)
        {
            return;
        }

        // A missing file with append set throws; otherwise a new file is created.
        if (!File.Exists(logFilePath))
        {
            if (append)
            {
                throw new FileNotFoundException("Невозможно совершить дозапись в несуществующий файл.");
            }

            _stream = File.CreateText(logFilePath);
        }
        else
        {
            var opened = false;

            // Retries until the file opens, swallowing each failure, so the constructor blocks
            // while the file cannot be opened.
            while (!opened)
            {
                try
                {
                    if (append)
                    {
                        var stream = File.Open(logFilePath, FileMode.Append);
                        _stream = new StreamWriter(stream);
                    }
                    else
                    {
                        // Without append, the existing file is deleted and recreated empty.
                        File.Delete(logFilePath);
                        _stream = File.CreateText(logFilePath);
                    }

                    opened = true;
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }
    }

    private Task? _flushTask;
    private volatile bool _started;
    private bool _disposed;

    /// <inheritdoc />
    public void Dispose()
    {
        if (!LogEnabled)
        {
            return;
        }

        // Calls after the first return here.
        if (_disposed)
        {
            return;
        }

        _lifetime.Dispose();
        _disposed = true;

        try
        {
            _flushTask?.GetAwaiter();
        }

        // ReSharper disable once EmptyGeneralCatchClause
        catch (Exception)
        {
            // ignored
        }

        try
        {
            _stream.Close();
            _stream.Dispose();
        }
        // ReSharper disable once EmptyGeneralCatchClause
        catch (Exception)
        {
            // ignored
        }
    }

    public void Write(string line)
    {
        if (!LogEnabled)
        {
            return;
        }

        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(ShrinkFileLogger));
        }

        if (LogTime)
        {
            // Local time prefix; FFF drops trailing zeros, so 250 ms prints as 14:05:09:25: text.
            line = $"{DateTime.Now:HH:mm:ss:FFF}: {line}";
        }

        _buffer.Enqueue(line);

        if (!_started)
        {
            _started = true;

            // Runs on the thread pool with the lifetime token.
            _flushTask = Task.Run(() => FlushProcessAsync(_lifetime.Token), _lifetime.Token);
        }
    }

    public MeasureToken Measure(string? text = null)
    {
        return new MeasureToken(this, text);
    }

    public MeasureToken Measure(DateTime timeStamp, string? text = null)
    {
        // Uses the 12-hour hh format, unlike the 24-hour HH prefix in Write.
        return new MeasureToken(this, $"{timeStamp:hh:mm:ss:fff}: {text}");
    }

    private async Task FlushProcessAsync(CancellationToken cancellationToken)
    {
        while (true)
        {
            cancellationToken.ThrowIfCancellationRequested();

            await Task.Delay(ShrinkPeriod, cancellationToken).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();

            // An empty queue skips the pass, so idle periods write no separator.
            if (!_buffer.TryPeek(out _))
            {
                continue;
            }

            // OperationCanceledException is rethrown and ends the loop; any other flush error is
            // dropped and the loop goes on.
            try
            {
                await FlushAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception)
            {
                // suppress all exceptions
            }
        }
        // ReSharper disable once FunctionNeverReturns
    }

    public async Task FlushManualAsync(CancellationToken cancellationToken)
    {
        if (!LogEnabled)
        {
            return;
        }

        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(ShrinkFileLogger));
        }

        // Ends the manual flush when either the caller's token or the lifetime token is cancelled.
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _lifetime.Token);

        await Task.Run(() => FlushAsync(cts.Token), cts.Token).ConfigureAwait(false);
    }

    private async Task FlushAsync(CancellationToken cancellationToken)
    {
        // Drains lines added during the drain too; TryDequeue hands each line to only one drainer,
        // then one separator and a flush follow.
        while (_buffer.TryDequeue(out var line))
        {
            cancellationToken.ThrowIfCancellationRequested();

            await _stream.WriteLineAsync(line).ConfigureAwait(false);
        }

        await _stream.WriteLineAsync(SeparatorLine).ConfigureAwait(false);

        // Cancellation here skips the flush, leaving the batch in the writer's buffer.
        cancellationToken.ThrowIfCancellationRequested();

        await _stream.FlushAsync().ConfigureAwait(false);
    }
}
