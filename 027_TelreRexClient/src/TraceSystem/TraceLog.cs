/*
 * Writes the output of the enabled tracers to a logger as a text table on a timer. The timer is
 * created idle; StartTracing arms it with TracePeriod, and StopTracing or Dispose halts it. Each
 * tick first disarms the timer so a slow tick cannot overlap the next one. It then gathers rows
 * from every enabled tracer, pads them into aligned columns under a centered header, and re-arms
 * the timer unless tracing was stopped or the object disposed in the meantime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.Logging;
using TelreRex.Logging;

namespace TelreRex.Client.TraceSystem;

internal class TraceLog : ITraceLog,
    IDisposable
{
    private static string NewLine { get; } = Environment.NewLine;

    public TimeSpan TracePeriod { get; set; }

    /// <summary>
    /// Volatile because the flags are read on timer threads and written by callers on other
    /// threads.
    /// </summary>
    private volatile bool _isDisposed;
    private volatile bool _isStopped = true;

    private ILogger Logger { get; }
    private bool IsDebug { get; }

    private readonly Timer _traceTimer;
    private readonly object _tracersLocker = new();
    private readonly List<ITracer> _tracers;

    public TraceLog(ILogger logger, bool isDebug)
    {
        Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        IsDebug = isDebug;
        // The period is read only when the timer is re-armed, so a changed TracePeriod takes
        // effect at the next start or tick.
        TracePeriod = isDebug ? TimeSpan.FromSeconds(30) : TimeSpan.FromMinutes(10);

        // With both due time and period infinite, the timer does not fire until ResumeTracing arms
        // it.
        _traceTimer = new Timer(TracingTick, null, Timeout.Infinite, Timeout.Infinite);
        _tracers = [ ..LogTracers.GetTracers(),];

        // These are the shared static instances, so the debug flag also switches them for any
        // other user of LogTracers.
        LogTracers.GenerationsTicks.IsEnabled = IsDebug;
        LogTracers.ObjectsCount.IsEnabled = IsDebug;
    }

    public void Dispose()
    {
        if (_isDisposed)
        {
            return;
        }

        _isDisposed = true;
        _isStopped = true;
        _traceTimer.Dispose();
        lock (_tracersLocker)
        {
            foreach (var tracer in _tracers)
            {
                tracer.Dispose();
            }
        }
    }

    public void StartTracing()
    {
        if (!_isStopped)
        {
            return;
        }

        _isStopped = false;
        ResumeTracing();
        Logger.Info("Memory tracing started");
    }

    public void StopTracing()
    {
        if (_isStopped)
        {
            return;
        }

        _isStopped = true;
        PauseTracing();
        Logger.Info("Memory tracing stopped");
    }

    private void TracingTick(object state)
    {
        try
        {
            PauseTracing();
            TracingTickInternal();
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "Error while memory tracing tick");
        }
        finally
        {
            // Re-arming in finally keeps ticks coming even after a failed tick. The flag checks
            // stop a restart once StopTracing or Dispose has run during the tick.
            if (!_isStopped && !_isDisposed)
            {
                ResumeTracing();
            }
        }
    }

    private void PauseTracing()
    {
        _traceTimer.Change(Timeout.Infinite, Timeout.Infinite);
    }

    private void ResumeTracing()
    {
        // Change restarts counting from now, so the next tick comes one full period after the
        // previous tick finished.
        _traceTimer.Change(TracePeriod, TracePeriod);
    }

    private void TracingTickInternal()
    {
        IReadOnlyList<ITracer> tracers;
        lock (_tracers)
        {
            // A snapshot copy lets the tracers run without the list lock held.
            tracers = _tracers
                .Where(tracer => tracer.IsEnabled)
                .ToArray();
        }

        if (tracers.Count < 1)
        {
            Logger.Info("No enabled tracers.");
            return;
        }

        var exceptions = new List<Exception>();

        var rows = new List<ITraceInfoRow>();
        // Failures of one tracer are collected rather than thrown, so the remaining tracers still
        // report and the table is still written.
        foreach (var tracer in tracers)
        {
            try
            {
                var tracerInfoRows = tracer.GetRows();

                rows.AddRange(tracerInfoRows);
            }
            catch (Exception exception)
            {
                exceptions.Add(exception);
            }
        }

        string header = "***TracingLog***";
        string log = GetTextFromTraceRows(rows, out int outputWidth);
        // The header is centered over the summed column widths, e.g. width 40 and a 16-character
        // header give 12 leading spaces.
        string outputText = new(Enumerable.Repeat(' ', (outputWidth - header.Length) / 2).ToArray());
        outputText += header + NewLine;
        outputText += log;
        outputText += new string(Enumerable.Repeat('-', outputWidth).ToArray());

        Logger.Info(outputText);

        if (exceptions.Count > 0)
        {
            string occurredError = $"Occurred {exceptions.Count} errors while memory tracing tick:" + NewLine;
            foreach (var exception in exceptions)
            {
                occurredError += exception + NewLine;
            }

            Logger.Error(occurredError);
        }
    }

    private string GetTextFromTraceRows(IReadOnlyList<ITraceInfoRow> rows, out int outputWidth)
    {
        string result = string.Empty;

        var maxWidthColumns = GetColumnsWidths(rows);
        // Sum of the widest text in each column, without the one-space delimiter each column gets
        // in GetRowText.
        outputWidth = maxWidthColumns.Sum();

        foreach (var row in rows)
        {
            string rowText = GetRowText(row.Columns, maxWidthColumns);

            result += rowText + NewLine;
        }

        return result;
    }

    private static string GetRowText(IReadOnlyList<string> columnsTexts, IReadOnlyList<int> maxWidthColumns)
    {
        string rowText = string.Empty;
        for (int i = 0; i < columnsTexts.Count; i++)
        {
            string columnText = columnsTexts[i];
            int maxWidthColumn = maxWidthColumns[i] + 1; // one symbol is column delimiter

            int columnTextLength = columnText.Length;
            // Pads to the column's widest text plus one, e.g. with width 12 the text "CPU:" gets 9
            // trailing spaces.
            int pointsCount = maxWidthColumn - columnTextLength;
            string writedColumnText = columnText + new string(Enumerable.Repeat(' ', pointsCount).ToArray());

            rowText += writedColumnText;
        }

        return rowText;
    }

    private static IReadOnlyList<int> GetColumnsWidths(IReadOnlyList<ITraceInfoRow> rows)
    {
        var columnWidths = new List<int>();
        foreach (var row in rows)
        {
            int columnsCount = row.Columns.Count;
            for (int i = 0; i < columnsCount; i++)
            {
                string column = row.Columns[i];
                int columnLength = column.Length;
                // Rows may have different column counts; a column first seen in a longer row
                // starts at that row's text length.
                if (i > columnWidths.Count - 1)
                {
                    columnWidths.Add(columnLength);
                    continue;
                }

                columnWidths[i] = Math.Max(columnWidths[i], columnLength);
            }
        }

        return columnWidths;
    }
}
