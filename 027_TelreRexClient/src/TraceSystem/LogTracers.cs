/*
 * Builds a fixed set of process-metric tracers, each producing text rows for a periodic trace log.
 * Each tracer is created once in a static property through SafeCreateTracer. GetTracers therefore
 * hands out the same shared instances on every call, and a change to their IsEnabled is seen by
 * every holder. The concrete tracers only supply name and value pairs from GetValues.
 * NumberTracer.GetRows turns each pair into four columns (name, value with units, optional bar or
 * percent, and change since the previous call) and keeps the values as the baseline for the next
 * call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TelreRex.Client.SDK;
using TelreRex.Logging;

namespace TelreRex.Client.TraceSystem;

internal static class LogTracers
{
    /// <summary>
    /// The list order sets the order of rows in the log, and the entries are the static instances
    /// below, not new copies.
    /// </summary>
    public static IReadOnlyList<ITracer> GetTracers()
    {
        return [ 
            CpuUsage,
            ThreadsCount,
            WorkingSet,
            TotalManagedMemory,
            GenerationsTicks,
            ObjectsCount,
        ];
    }

    /// <summary>
    /// An exception from the tracer's constructor or field initializers, such as creating the
    /// performance counter, is swallowed and an EmptyTracer is returned instead. A failing counter
    /// then only removes that tracer's rows instead of breaking the static initialization of the
    /// class.
    /// </summary>
    private static ITracer SafeCreateTracer<T>(bool isEnabled)
        where T : ITracer, new()
    {
        try
        {
            var tracer = new T
            {
                IsEnabled = isEnabled,
            };

            return tracer;
        }
        catch (Exception)
        {
            return new EmptyTracer();
        }
    }

    public static ITracer TotalManagedMemory { get; } = SafeCreateTracer<TotalManagedMemoryTracer>(true);
    public static ITracer CpuUsage { get; } = SafeCreateTracer<CpuUsageTracer>(true);
    public static ITracer ThreadsCount { get; } = SafeCreateTracer<ThreadsCountTracer>(true);
    public static ITracer WorkingSet { get; } = SafeCreateTracer<WorkingSetTracer>(true);
    /// <summary>
    /// These two start disabled, and TraceLog later overwrites their IsEnabled from its debug flag.
    /// </summary>
    public static ITracer GenerationsTicks { get; } = SafeCreateTracer<GenerationsTicksTracer>(false);
    public static ITracer ObjectsCount { get; } = SafeCreateTracer<ObjectsCountTracer>(false);

    /// <summary>
    /// Fallback returned when a tracer cannot be constructed; it yields no rows and holds nothing
    /// to dispose.
    /// </summary>
    private class EmptyTracer : ITracer
    {
        public void Dispose()
        {
        }

        public bool IsEnabled { get; set; }
        public IReadOnlyList<ITraceInfoRow> GetRows()
        {
            return [];
        }
    }

    private class TotalManagedMemoryTracer : NumberTracer
    {
        public TotalManagedMemoryTracer()
        {
            Units = "Mb";
        }

        protected override IReadOnlyList<(string, int)> GetValues()
        {
            // Passing true lets a collection run before measuring, so the call can block. Integer
            // division truncates, e.g. 157,286,400 bytes gives 150 Mb.
            int memory = (int)(GC.GetTotalMemory(true) / 1024 / 1024);

            return
            [
                ("ManagedMemory:", memory),
            ];
        }
    }

    private class CpuUsageTracer : NumberTracer
    {
        /// <summary>
        /// The _Total instance of the Processor category measures all processors of the machine,
        /// not only this process.
        /// </summary>
        private readonly PerformanceCounter _cpuCounter = new("Processor", "% Processor Time", "_Total");

        public CpuUsageTracer()
        {
            // MaxValue 100 turns the bar on. The percent text is off because the value itself is
            // already a percentage, e.g. 37 shows "37%" and "[===       ]".
            ShowPercents = false;
            MaxValue = 100;
            Units = "%";
        }

        public override void Dispose()
        {
            _cpuCounter.Dispose();
            base.Dispose();
        }

        protected override IReadOnlyList<(string, int)> GetValues()
        {
            // The counter computes a rate between two reads, so the first call after creation
            // reports 0.
            int cpuUsage = (int)_cpuCounter.NextValue();
            return
            [
                ("CPU:", cpuUsage),
            ];
        }
    }

    private class ThreadsCountTracer : NumberTracer
    {
        protected override IReadOnlyList<(string, int)> GetValues()
        {
            return
            [
                ("Threads:", Process.GetCurrentProcess().Threads.Count),
            ];
        }
    }

    private class WorkingSetTracer : NumberTracer
    {
        public WorkingSetTracer()
        {
            Units = "Mb";
        }

        protected override IReadOnlyList<(string, int)> GetValues()
        {
            long workingSet = Process.GetCurrentProcess().WorkingSet64;
            int megabytes = (int)(workingSet / 1024 / 1024);
            return
            [
                ("WorkingSet:", megabytes),
            ];
        }
    }

    private class GenerationsTicksTracer : NumberTracer
    {
        /// <summary>
        /// Collection counts per generation from the previous call; null until the first call.
        /// </summary>
        private int[] _lastGcCounts;

        public GenerationsTicksTracer()
        {
            Units = "gc ticks";
        }

        protected override IReadOnlyList<(string, int)> GetValues()
        {
            var gcCounts = new int[GC.MaxGeneration + 1];
            for (var i = 0; i <= GC.MaxGeneration; i++)
                gcCounts[i] = GC.CollectionCount(i);

            // On the first call the baseline is all zeros, so the first increments equal the total
            // collections since process start.
            _lastGcCounts ??= new int[GC.MaxGeneration + 1];

            // gcCollected serves as a running index inside the Select lambdas, starting at -1 so
            // the pre-increment yields 0 for the first element. Example: counts [5,2,1] against
            // last [3,2,1] give increments [2,0,0].
            int gcCollected = -1;

            var increment = gcCounts
                .Select(i => i - _lastGcCounts[++gcCollected])
                .ToArray();
            _lastGcCounts = gcCounts;

            // The index is reset so the second Select numbers rows from GC_g_0 again, giving
            // GC_g_0: 2, GC_g_1: 0, GC_g_2: 0 for the example above.
            gcCollected = -1;

            return increment
                .Select(n => ($"GC_g_{++gcCollected}:", n))
                .ToArray();
        }
    }

    private class ObjectsCountTracer : NumberTracer
    {
        protected override IReadOnlyList<(string, int)> GetValues()
        {
            // The casts convert counters of other numeric types to the int the pairs require.
            return
            [
                ("Cells:", TraceLifeObjectsCounter.CellsCount),
                ("Pipelines:", TraceLifeObjectsCounter.VideoPipeLinesCount),
                ("DecodedWrap:", (int)TraceLifeObjectsCounter.DecodedFrameWrappersCount),
                ("VideoFrames:", (int)TraceLifeObjectsCounter.VideoFramesCount),
                ("FrameData:", (int)TraceLifeObjectsCounter.FrameDataCount),
            ];
        }
    }

    /// <summary>
    /// Base for the tracers above: subclasses set the display flags in their constructors and
    /// implement only GetValues.
    /// </summary>
    private abstract class NumberTracer : ITracer
    {
        /// <summary>
        /// Values from the previous GetRows call, paired by position with the new ones to compute
        /// the change column.
        /// </summary>
        private List<(string, int)> _lastValues;

        protected abstract IReadOnlyList<(string, int)> GetValues();

        public virtual void Dispose()
        {
        }

        public bool IsEnabled { get; set; }
        protected string Units { get; set; } = string.Empty;
        protected bool ShowPercents { get; set; } = true;
        protected bool ShowBar { get; set; } = true;
        protected bool ShowIncrement { get; set; } = true;
        /// <summary>
        /// The default of zero turns the progress column off.
        /// </summary>
        protected int MaxValue { get; set; }

        public IReadOnlyList<ITraceInfoRow> GetRows()
        {
            var newValues = GetValues();
            // On the first call the baseline is the current values, so every first increment is 0.
            _lastValues ??= [..newValues];

            var rows = new List<ITraceInfoRow>(newValues.Count);
            // Zip pairs values by position and stops at the shorter list, so GetValues must return
            // the same number and order of values each time.
            foreach (var row in newValues.Zip(_lastValues, (n, l) => (n, l)))
            {
                ((string name, int newValue), (_, int lastValue)) = row;
                var progress = GetProgress(newValue, MaxValue) ?? string.Empty;
                var increment = GetIncrement(newValue, lastValue) ?? string.Empty;
                string[] columns = [name, $"{newValue}{Units}", progress, increment,];
                rows.Add(new TraceInfoRow(columns));
            }

            // A new list is built, so later changes to the list GetValues returned cannot alter
            // the baseline.
            _lastValues = [..newValues];

            return rows;
        }

        private string GetProgress(int value, int maxvalue)
        {
            if (MaxValue < 1)
            {
                return null;
            }

            if (!ShowBar && !ShowPercents)
            {
                return null;
            }

            var result = string.Empty;
            // Float division keeps the fraction until the final cast, e.g. 37 of 100 gives 37. The
            // value must stay between 0 and maxvalue so that both bar lengths below stay between 0
            // and 10, since Repeat rejects a negative count.
            int percent = (int)((float)value / maxvalue * 100);

            if (ShowBar)
            {
                // Each full tenth draws one '=', e.g. 37% gives three '=' and seven spaces: "[===
                // ] 37%".
                int length = percent / 10;
                int restLength = 10 - length;

                result += "[" + Repeat('=', length) + Repeat(' ', restLength) + "]";
                if (ShowPercents)
                {
                    result += " ";
                }
            }

            if (ShowPercents)
            {
                result += $"{percent}%";
            }

            return result;
        }

        private string GetIncrement(int value, int lastValue)
        {
            if (!ShowIncrement)
            {
                return null;
            }

            int increment = value - lastValue;
            bool isUp = increment > 0;
            int absIncrement = Math.Abs(increment);
            // Example: value 120 and last 100 with Units "Mb" give "↗ +20Mb". An unchanged value
            // gives a blank sign and 0.
            char unicodeSimbol = increment == 0 ? '̵' : isUp ? '↗' : '↘';
            char incrementChar = increment == 0 ? ' ' : isUp ? '+' : '-';

            return $"{unicodeSimbol} {incrementChar}{absIncrement}{Units}";
        }

        private static string Repeat(char c, int count)
        {
            return new string(Enumerable.Repeat(c, count).ToArray());
        }
    }
}
