/*
 * Catel command that adds a settable Name to the usual execute and can-execute delegates.
 */
using System;
using Catel.MVVM;

namespace TelreRex.Reports.PeopleCounter.ViewModels;

public class NamingCommand : Command
{
    public string Name { get; set; }

    public NamingCommand(Action execute, Func<bool>? canExecute = null, object? tag = null) 
        : base(execute, canExecute, tag)
    {
    }
}
