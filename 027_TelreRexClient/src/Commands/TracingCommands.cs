/*
 * Reads or sets tracing settings. "trace_period" covers the trace log's period in seconds, and
 * "trace_gens" and "trace_obj" switch the generations and objects-count tracers. With no argument
 * each command prints the current value; with one it sets it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TelreRex.Client.TraceSystem;
using static TelreRex.Client.TraceSystem.LogTracers;

namespace TelreRex.Client.Commands;

[ExternCommand("trace_period", CommandSignature = "trace_period [seconds]", Description = "Get or set trace period in seconds")]
[ExternCommand("trace_gens", CommandSignature = "trace_gens [bool]", Description = "Enable/Disable generations tracing")]
[ExternCommand("trace_obj", CommandSignature = "trace_obj [bool]", Description = "Enable/Disable objects count tracing")]
public class TracingCommands : CommandWithArgsExecutor
{
    private ITraceLog TraceLog { get; }

    public TracingCommands(ITraceLog traceLog)
    {
        TraceLog = traceLog ?? throw new ArgumentNullException(nameof(traceLog));
    }

    protected override void Execute(string commandName, IReadOnlyList<string> commandArgs, TextWriter textWriter)
    {
        switch (commandName)
        {
            case "trace_period":
            {
                // No minimum count is declared, so an empty argument list reaches here and means
                // "get". For example, "trace_period 30" sets 30 seconds, after which
                // "trace_period" prints "TracePeriod=30 sec". A value that fails to parse is
                // ignored and nothing is written.
                if (commandArgs.Count > 0)
                {
                    if (int.TryParse(commandArgs[0], out int seconds))
                    {
                        TraceLog.TracePeriod = TimeSpan.FromSeconds(seconds);
                    }
                }
                else
                {
                    textWriter.WriteLine($"TracePeriod={TraceLog.TracePeriod.TotalSeconds} sec");
                }
                break;
            }
            case  "trace_gens":
            {
                if (commandArgs.Count > 0)
                {
                    // bool.TryParse accepts true or false in any letter case; anything else leaves
                    // the tracer unchanged and writes no message.
                    if (bool.TryParse(commandArgs[0], out bool enable))
                    {
                        GenerationsTicks.IsEnabled = enable;
                    }
                }
                else
                {
                    // Prints True or False, the default text of a bool.
                    textWriter.WriteLine(GenerationsTicks.IsEnabled);
                }
                break;
            }
            case  "trace_obj":
            {
                if (commandArgs.Count > 0)
                {
                    if (bool.TryParse(commandArgs[0], out bool enable))
                    {
                        ObjectsCount.IsEnabled = enable;
                    }
                }
                else
                {
                    textWriter.WriteLine(ObjectsCount.IsEnabled);
                }
                break;
            }
        }
    }
}
