/*
 * Answers a help request by writing a count line, then one "signature : description" line for each
 * command the executor manager knows. A null list counts as empty and reports zero commands.
 */
using System;
using System.IO;

namespace TelreRex.Client.Commands;

[ExternCommand("?"), ExternCommand("help"), ExternCommand("-help")]
public class HelpCommand : ICommandExecutor
{
	private ICommandsExecutorManager ExecutorManager { get; }

	public HelpCommand(ICommandsExecutorManager executorManager)
	{
		ExecutorManager = executorManager ?? throw new ArgumentNullException(nameof(executorManager));
	}

	public void Execute(string command, TextWriter responseWriter)
	{
		var list = ExecutorManager.KnownCommands ?? Array.Empty<ExternCommandAttribute>();

		responseWriter.WriteLine($"allowed {list.Count} commands:");
		foreach (var i in list)
		{
			var description = i.CommandSignature;
			var value = i.Description;
			responseWriter.WriteLine(description + " : " + value);
		}
	}
}
