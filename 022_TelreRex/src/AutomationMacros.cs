/*
 * Defines a macro as an ID, a name and an ordered list of string commands with their argument
 * text.
 */
using System.Collections.Generic;

namespace TelreRex
{
    internal readonly struct AutomationMacrosCommand
    {
        public readonly StringCommands Command;
        public readonly string Args;

        public AutomationMacrosCommand(StringCommands command, string args)
        {
            this.Command = command;
            this.Args = args;
        }
    }

    internal class AutomationMacros
    {
        public int ID { get; }
        public string Name { get; }
        public IReadOnlyList<AutomationMacrosCommand> CommandList { get; }

        /// <summary>
        /// Stores the given command list as is, without copying, so the caller's list backs
        /// CommandList.
        /// </summary>
        public AutomationMacros(int id, string name, IReadOnlyList<AutomationMacrosCommand> commands)
        {
            ID = id;
            Name = name;
            CommandList = commands;
        }
    }
}
