/*
 * Passes commands typed into an IConsole to the commands executor and writes its replies back to
 * the same console, at Information level under the source name !cmd. StartListen subscribes to the
 * console's UserCommand event, and Dispose unsubscribes and disposes the reply writer.
 * ExecuteCommand runs a command through the same path without the event, and InitializeCommands
 * copies the executor's known commands into the console's list.
 */
using Microsoft.Extensions.Logging;
using TelreRex.Client.Commands;
using TelreRex.ConsoleWindow;
using TelreRex.Logging;
using System.Text;
using Catel.IoC;
using CommandDescription = TelreRex.ConsoleWindow.CommandDescription;

namespace TelreRex.Client.TraceSystem;

class ConsoleCommandsListener : ICommandsListener
{
    internal const string CommandsResponseName = "!cmd";
    private readonly ToConsoleTextWriter _responseWriter;

    private IConsole Console { get; }

    private Lazy<ICommandsExecutorManager> CommandsExecutor { get; }

    public Task ListenTask { get; } = Task.CompletedTask;

    public ConsoleCommandsListener(IConsole console)
    {
        Console = console ?? throw new ArgumentNullException(nameof(console));

        _responseWriter = new(console, LogLevel.Information, CommandsResponseName);
        // The executor is resolved on first use, not here, so it only needs to be registered by
        // the time a command or InitializeCommands arrives.
        CommandsExecutor = new Lazy<ICommandsExecutorManager>(()=>this.GetDependencyResolver().Resolve<ICommandsExecutorManager>());
    }

    public void Dispose()
    {
        Console.UserCommand -= ConsoleOnUserCommand;

        _responseWriter.Dispose();
    }

    public void StartListen()
    {
        Console.UserCommand += ConsoleOnUserCommand;
    }

    public void InitializeCommands()
    {
        var commands = CommandsExecutor.Value.KnownCommands;

        // A null command list leaves the console's list unchanged.
        if (commands is null)
        {
            return;
        }

        foreach (var command in commands)
        {
            // Signature and description are copied only when set; otherwise the CommandDescription
            // keeps its own values.
            var description = new CommandDescription(command.CommandName);
            if (command.CommandSignature is not null)
            {
                description.CommandSignature = command.CommandSignature;
            }

            if (command.Description is not null)
            {
                description.Description = command.Description ?? "<No Description>";
            }

            Console.KnownCommands.Add(description);
        }
    }

    public void ExecuteCommand(object sender, string command)
    {
        ConsoleOnUserCommand(sender, command);
    }

    private void ConsoleOnUserCommand(object? sender, string command)
    {
        CommandsExecutor.Value.OnNewCommand(command, _responseWriter);
    }

    /// <summary>
    /// Forwards string writes to the console. WriteLine goes through Write, so no line break is
    /// added, and null or blank text is dropped.
    /// </summary>
    private class ToConsoleTextWriter : TextWriter
    {
        private IConsole Console { get; }
        private LogLevel LogLevel { get; }
        private string SourceName { get;  }

        public override Encoding Encoding => Encoding.UTF8;

        public ToConsoleTextWriter(IConsole console, LogLevel logLevel, string sourceName)
        {
            Console = console ?? throw new ArgumentNullException(nameof(console));
            LogLevel = logLevel;
            SourceName = sourceName;
        }

        public override void Write(string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }

            Console.Write(value, LogLevel, SourceName);
            base.Write(value);
        }

        public override void WriteLine(string? value)
        {
            Write(value);
        }
    }
}
