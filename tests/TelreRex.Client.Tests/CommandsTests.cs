using System.IO.Pipes;
using System.Reflection;
using Catel.IoC;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TelreRex.Client.Commands;
using TelreRex.ConsoleWindow;
using Xunit;

namespace TelreRex.Client.Tests;

/// <summary>
/// The client's commands as the IPC bridge and the console send them: the manager finds each
/// executor by its command name and runs it with the line's arguments.
/// </summary>
public class CommandsTests
{
    private static readonly RecordingConsole Console = new();
    private static readonly CommandsExecutorManager Manager = CreateManager();

    private static CommandsExecutorManager CreateManager()
    {
        var serviceLocator = ServiceLocator.Default;
        serviceLocator.RegisterInstance<IConsole>(Console);
        var manager = new CommandsExecutorManager(NullLogger.Instance);
        // As RegisterCommands does on Windows (here the client's views cannot be loaded for its scan):
        // an executor registered under its command name.
        serviceLocator.RegisterType(typeof(ICommandExecutor), typeof(ConsoleCommandsWithArgs), "write", RegistrationType.Transient, true);
        return manager;
    }

    [Fact]
    public void A_known_command_runs_its_executor_with_the_arguments()
    {
        var output = new StringWriter();

        Assert.True(Manager.OnNewCommand("  write \"hello there\"  ", output));

        Assert.Contains(("hello there", LogLevel.Information), Console.Lines);
    }

    [Fact]
    public void A_command_missing_its_argument_tells_its_signature_and_does_not_run()
    {
        var output = new StringWriter();
        var before = Console.Lines.Count;

        Manager.OnNewCommand("write", output);

        Assert.Contains("Invalid arguments count. Must be 1, but invoked with 0.", output.ToString());
        Assert.Contains("Command signature is: write [message]", output.ToString());
        Assert.Equal(before, Console.Lines.Count);
    }

    [Fact]
    public void An_unknown_command_fails()
    {
        var output = new StringWriter();

        Assert.False(Manager.OnNewCommand("no_such_command 1", output));
        Assert.Contains("Unknown command", output.ToString());
    }

    [Fact]
    public async Task The_pipe_answers_after_sign_in_though_a_command_came_before()
    {
        using var listener = new PipeCommandsListener();
        // The client's pipe name, made unique so that no other test's pipe meets it.
        var pipeName = "TelreRex.Client_" + Guid.NewGuid().ToString("N");
        typeof(PipeCommandsListener).GetField("<NamedPipeName>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(listener, pipeName);
        listener.StartListen();
        await using var client = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
        await client.ConnectAsync(10000);
        var writer = new StreamWriter(client) { AutoFlush = true };
        var reader = new StreamReader(client);

        // Before sign-in App has not registered the executors' manager: the command fails.
        await writer.WriteLineAsync("write \"early\"");
        Assert.Equal("Error", await reader.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(10)));

        Assert.NotNull(Manager);
        ServiceLocator.Default.RegisterInstance<ICommandsExecutorManager>(new CommandsExecutorManager(NullLogger.Instance));
        await writer.WriteLineAsync("write \"after sign-in\"");

        Assert.Equal("OK", await reader.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.Contains(("after sign-in", LogLevel.Information), Console.Lines);
    }

    private sealed class RecordingConsole : IConsole
    {
        public List<(string Text, LogLevel Level)> Lines { get; } = new();

        public event EventHandler<string>? UserCommand;

        public IList<CommandDescription> KnownCommands { get; } = new List<CommandDescription>();

        public string ShowedSource => "test";

        public bool IsShowed => false;

        public bool TopMost { get; set; }

        public void Write(string text, LogLevel logLevel, string source)
        {
            lock (Lines)
            {
                Lines.Add((text, logLevel));
            }
        }

        public void ClearCurrent() { }

        public void ClearAll() { }

        public void Show() { }

        public void Hide() { }

        public ILogger CreateLogger(string categoryName) => NullLogger.Instance;

        public void Dispose() { }
    }
}
