/*
 * Parses a command-line verb into an options object, turns it into a one-line text command and
 * sends it over a named pipe, returning the outcome as the process exit code. Each verb handler
 * builds its command string and calls SendPipeCommand. SendPipeCommand connects, writes the line
 * through SendCommand, then waits for a single reply line, where only "OK" counts as success.
 * Exceptions raised inside SendPipeCommand are caught and mapped to ErrorCode values.
 */
using CommandLine;
using TelreRex.Client;
using TelreRex.Client.SDK;
using System;
using System.Buffers;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.IpcBridge;

internal static class Program
{
    /// <summary>
    /// Client and server must use the same pipe name, so it is built from
    /// SingleAppInstanceGuard.MutexID.
    /// </summary>
    private static string PipeName => $"TelreRex.Client_{SingleAppInstanceGuard.MutexID}";

    /// <summary>
    /// Inclusive range, in seconds, for the window auto close timeout, checked in
    /// RunShowCameraAsync.
    /// </summary>
    private const int MinCloseTimeoutSeconds = 1;
    private const int MaxCloseTimeoutSeconds = 100;
    /// <summary>
    /// Milliseconds. Used as the cancellation token lifetime, the ConnectAsync timeout and the
    /// reply wait.
    /// </summary>
    private const int Timeout = 2000;

    private static Task<int> Main(string[] args)
    {
        // Parse errors such as an unknown verb or a missing required option give exit code 1.
        // Otherwise a handler's ErrorCode is cast to int.
        return Parser.Default.ParseArguments<
                ShowCameraOptions, SendMessageOptions>(args)
            .MapResult(
                (ShowCameraOptions opts) => RunShowCameraAsync(opts),
                (SendMessageOptions opts) => RunSendMessageAsync(opts),
                errors => Task.FromResult(1));
    }

    private static async Task<int> RunShowCameraAsync(ShowCameraOptions options)
    {
        // One token covers connecting, writing and waiting for the reply, so the whole exchange
        // shares one 2000 ms budget.
        using var cts = new CancellationTokenSource(Timeout);
        var cancellationToken = cts.Token;

        var marker = Marker.ForCamera(Marker.ForServer("telrerex", options.VideoHost, options.VideoPort), options.VideoChannel);
        // For example, with --archive, no --time and --timeout 30, the command becomes show_camera
        // m:"<marker>" a:"default" o:"30".
        var command = $"show_camera m:\"{marker}\"";
        if (options.Location is not null)
        {
            command += " l:\"" + options.Location + "\"";
        }
        if (options.Archive)
        {
            // "O" is the round-trip ISO 8601 format. "default" is sent when no time was given.
            var timeStr = options.Time.HasValue ? options.Time.Value.ToString("O") : "default";
            command += " a:\"" + timeStr + "\"";
        }
        if (options.Timeout.HasValue)
        {
            var to = options.Timeout.Value;
            // This check runs outside SendPipeCommand's try block, so an out-of-range value throws
            // instead of becoming an ErrorCode.
            if (to < MinCloseTimeoutSeconds || to > MaxCloseTimeoutSeconds)
            {
                throw new ArgumentOutOfRangeException(nameof(options.Timeout));
            }

            command += $" o:\"{to}\"";
        }

        var ret = await SendPipeCommand(options.ServerName, command, cancellationToken).ConfigureAwait(false);

        return (int)ret;
    }

    private static async Task<int> RunSendMessageAsync(SendMessageOptions options)
    {
        using var cts = new CancellationTokenSource(Timeout);
        var cancellationToken = cts.Token;

        var command = "pop_message \"" + options.MessageText + "\"";

        var ret = await SendPipeCommand(options.ServerName, command, cancellationToken).ConfigureAwait(false);

        return (int)ret;
    }

    private static async Task<ErrorCode> SendPipeCommand(string serverName, string command, CancellationToken cancellationToken)
    {
        try
        {
            Console.WriteLine($"Executing '{command}'.");

            using var client = new NamedPipeClientStream(
                serverName,
                PipeName);

            // If the connection is not made within Timeout, this throws TimeoutException, which is
            // mapped to ErrorCode.Timeout.
            await client.ConnectAsync(Timeout, cancellationToken).ConfigureAwait(false);

            await SendCommand(client, command, cancellationToken).ConfigureAwait(false);

            using var reader = new StreamReader(client);
            // ReadLineAsync takes no token here, so it races against a delay bound to the shared
            // token.
            var readLineTask = reader.ReadLineAsync();
            var delayTask = Task.Delay(Timeout, cancellationToken);
            var completedTask = await Task.WhenAny(readLineTask, delayTask).ConfigureAwait(false);
            if (completedTask == readLineTask)
            {
                var result = await readLineTask.ConfigureAwait(false);
                // The reply must be exactly "OK". Anything else, including null at end of stream,
                // raises ApplicationException, which maps to ErrorInResponse.
                if (result != "OK")
                {
                    throw new ApplicationException("Error");
                }
            }
            else
            {
                // If the shared token fired, awaiting the delay rethrows the cancellation, giving
                // ErrorCode.Timeout. A delay that ends normally falls through to Success without a
                // reply.
                await delayTask.ConfigureAwait(false);
            }

            Console.WriteLine("Executed.");
            return ErrorCode.Success;
        }
        catch (System.IO.IOException ioe)
        {
            Console.WriteLine(ioe);
            return ErrorCode.FailedToConnect;
        }
        catch (UnauthorizedAccessException ue)
        {
            Console.WriteLine(ue);
            return ErrorCode.Unauthorized;
        }
        catch (OperationCanceledException oe)
        {
            Console.WriteLine(oe);
            return ErrorCode.Timeout;
        }
        catch (TimeoutException te)
        {
            Console.WriteLine(te);
            return ErrorCode.Timeout;
        }
        catch (ApplicationException ae)
        {
            Console.WriteLine(ae);
            return ErrorCode.ErrorInResponse;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            return ErrorCode.Error;
        }
    }

    private static async Task SendCommand(NamedPipeClientStream client, string command, CancellationToken cancellationToken)
    {
        // The CRLF terminator lets the server read the command as one line.
        var bytes = Encoding.UTF8.GetBytes(command + "\r\n");

        await client.WriteAsync(bytes, 0, bytes.Length, cancellationToken).ConfigureAwait(false);
        await client.FlushAsync(cancellationToken).ConfigureAwait(false);
    }
}
