using System.Diagnostics;
using System.IO.Pipes;
using System.Text;
using TelreRex.Client;
using Xunit;

namespace TelreRex.IpcBridge.Tests;

/// <summary>
/// Runs the bridge as its own process, as its README starts it. One class, so that no two tests
/// use the client's pipe at once.
/// </summary>
public class BridgeTests
{
    private static readonly string PipeName = "TelreRex.Client_" + SingleAppInstanceGuard.MutexID;

    private sealed record Run(int ExitCode, string Output, string Error);

    private static async Task<Run> RunBridgeAsync(params string[] args)
    {
        var startInfo = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        startInfo.ArgumentList.Add(typeof(ErrorCode).Assembly.Location);
        foreach (var arg in args)
            startInfo.ArgumentList.Add(arg);

        using var process = Process.Start(startInfo)!;
        var output = process.StandardOutput.ReadToEndAsync();
        var error = process.StandardError.ReadToEndAsync();
        await process.WaitForExitAsync().WaitAsync(TimeSpan.FromSeconds(30));
        return new Run(process.ExitCode, await output, await error);
    }

    /// <summary>
    /// The process exit code of an ErrorCode: all of it on Windows, its low byte elsewhere.
    /// </summary>
    private static int ExitCodeOf(ErrorCode code) => OperatingSystem.IsWindows() ? (int)code : (int)code & 0xFF;

    /// <summary>
    /// Stands where the client's PipeCommandsListener listens: reads one command line, answers.
    /// </summary>
    private static async Task<string?> AnswerOneCommandAsync(NamedPipeServerStream server, string reply)
    {
        await server.WaitForConnectionAsync().WaitAsync(TimeSpan.FromSeconds(30));
        using var reader = new StreamReader(server, leaveOpen: true);
        var command = await reader.ReadLineAsync();
        await server.WriteAsync(Encoding.UTF8.GetBytes(reply + "\r\n"));
        await server.FlushAsync();
        return command;
    }

    [Fact]
    public async Task WithNoClientRunningShowCameraEndsWithFailedToConnectOrTimeout()
    {
        var run = await RunBridgeAsync("show_camera", "-h", "127.0.0.1", "-c", "2");

        Assert.Contains(run.ExitCode, new[] { ExitCodeOf(ErrorCode.FailedToConnect), ExitCodeOf(ErrorCode.Timeout) });
        Assert.Contains("Executing 'show_camera m:\"telrerex://127.0.0.1:7000/cams/2\"'.", run.Output);
    }

    [Fact]
    public async Task ATimeoutOutsideOneToHundredIsRefusedBeforeAnyPipeWork()
    {
        await using var server = new NamedPipeServerStream(PipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        var connection = server.WaitForConnectionAsync();

        var run = await RunBridgeAsync("show_camera", "-h", "127.0.0.1", "-c", "2", "--timeout", "101");

        Assert.Contains(nameof(ArgumentOutOfRangeException), run.Error);
        Assert.DoesNotContain("Executing", run.Output);
        Assert.NotEqual(0, run.ExitCode);
        Assert.False(connection.IsCompleted);
    }

    [Fact]
    public async Task ShowCameraSendsItsCommandToTheClientsPipeAndOkMeansSuccess()
    {
        await using var server = new NamedPipeServerStream(PipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        var command = AnswerOneCommandAsync(server, "OK");

        var run = await RunBridgeAsync("show_camera", "-h", "127.0.0.1", "-p", "7001", "-c", "3", "-l", "10,20,640,480", "-a", "-t", "2024-05-06T07:08:09", "--timeout", "100");

        Assert.Equal("show_camera m:\"telrerex://127.0.0.1:7001/cams/3\" l:\"10,20,640,480\" a:\"2024-05-06T07:08:09.0000000\" o:\"100\"", await command);
        Assert.Equal(ExitCodeOf(ErrorCode.Success), run.ExitCode);
    }

    [Fact]
    public async Task AReplyOtherThanOkEndsWithErrorInResponse()
    {
        await using var server = new NamedPipeServerStream(PipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        var command = AnswerOneCommandAsync(server, "Error");

        // A typed \r\n goes as typed, in the one line of the command: the client makes it a line break.
        var run = await RunBridgeAsync("send_message", "-t", @"camera 3 lost\r\nat the gate");

        Assert.Equal(@"pop_message ""camera 3 lost\r\nat the gate""", await command);
        Assert.Equal(ExitCodeOf(ErrorCode.ErrorInResponse), run.ExitCode);
    }
}
