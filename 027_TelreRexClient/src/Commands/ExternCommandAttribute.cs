/*
 * Marks a class as the executor of one named command. A class may carry several, one per name, and
 * derived classes do not inherit them.
 */
using System;

namespace TelreRex.Client.Commands;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public class ExternCommandAttribute : Attribute
{
    public ExternCommandAttribute(string commandName)
    {
        if (string.IsNullOrWhiteSpace(commandName))
        {
            throw new ArgumentException(nameof(commandName));
        }

        CommandName = commandName;
        // Defaults the signature to the bare name, which CommandWithArgsExecutor treats as nothing
        // extra to show.
        CommandSignature = CommandName;
    }

    public string CommandName { get; }
    public string? CommandSignature { get; set; }
    public string? Description { get; set; }
    }
