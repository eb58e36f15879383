/*
 * Handles "gc_collect" by forcing garbage collections.
 */
using System.Collections.Generic;
using System.IO;

namespace TelreRex.Client.Commands;

[ExternCommand("gc_collect", CommandSignature = "gc_collect [count]")]
public class GCCommands : CommandWithArgsExecutor
{
    protected override void Execute(string commandName, IReadOnlyList<string> commandArgs, TextWriter textWriter)
    {
        // No minimum argument count is declared, so a bare "gc_collect" reaches here and collects
        // once.
        if (commandArgs.Count < 1)
        {
            System.GC.Collect();
            return;
        }

        // "gc_collect 3" collects three times. A count of zero, a negative count or one that fails
        // to parse collects nothing.
        if (int.TryParse(commandArgs[0], out int count))
        {
            for (int i = 0; i < count; ++i)
            {
                System.GC.Collect();
            }
        }
    }
}
