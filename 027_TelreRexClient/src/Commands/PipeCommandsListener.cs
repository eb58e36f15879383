/*
 * Runs a background loop that hosts a named pipe server and serves one client connection at a
 * time. It passes each line it reads to the commands executor manager and answers "OK" or "Error"
 * for that line. StartListen must be called before ListenTask is read. Command output goes to
 * Console.Out, so the pipe client sees only the status line.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Catel.IoC;
using TelreRex.UICommon;

namespace TelreRex.Client.Commands;

internal class PipeCommandsListener : ICommandsListener
{
    private readonly Lifetime _lifetime = new();

    public PipeCommandsListener()
    {
        NamedPipeName = GetPipeName();
        // Resolved on the first command after sign-in, not at construction; a failed resolve is
        // not kept, so a command that came before sign-in does not break the later ones.
        CommandsExecutor = new Lazy<ICommandsExecutorManager>(() =>
        {
            return this.GetDependencyResolver().Resolve<ICommandsExecutorManager>();
        }, LazyThreadSafetyMode.PublicationOnly);
    }

    /// <summary>
    /// CommandsSender.Create uses this same name, so both ends agree on the pipe for the same mutex
    /// ID.
    /// </summary>
    public static string GetPipeName() => "TelreRex.Client_" + SingleAppInstanceGuard.MutexID;

    public void StartListen()
    {
        ListenTask = Task.Run(() => ListenWorkFunc(_lifetime.Token), _lifetime.Token);
    }

    private bool OnNewLine(string line)
    {
        return CommandsExecutor.Value.OnNewCommand(line, Console.Out);
    }

    private async Task ListenWorkFunc(CancellationToken cancellationToken)
    {
        while (true)
        {
            // This check sits outside the try, so a cancellation seen here ends the loop and the
            // task instead of being swallowed below.
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                // A new server is made for each connection. When the client closes its end,
                // reading stops, the server is disposed and the loop waits for the next client.
                await using var server = new NamedPipeServerStream(NamedPipeName);
                
                await server.WaitForConnectionAsync(cancellationToken).ConfigureAwait(false);
                
                cancellationToken.ThrowIfCancellationRequested();
                
                using var streamReader = new StreamReader(server);
                while (!streamReader.EndOfStream)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    try
                    {
                        var commandLine = await streamReader.ReadLineAsync().ConfigureAwait(false);
                        var isSuccess = OnNewLine(commandLine);
                        string answeer;
                        if (isSuccess)
                            answeer = "OK";
                        else answeer = "Error";
                        // A line that is read gets one reply line, "OK" only when the manager
                        // reports success, so a client can alternate between writing a line and
                        // reading one.
                        await SendAsync(server, answeer, cancellationToken).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                    catch (Exception err)
                    {
                        // An error on one line (a command before sign-in, when no executor is
                        // registered yet) is traced and answered "Error", and reading continues.
                        Trace.TraceError(err.ToString());
                        await SendAsync(server, "Error", cancellationToken).ConfigureAwait(false);
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception err)
            {
                // Other failures are traced, and the loop starts over with a new server instead of
                // ending.
                Trace.TraceError(err.ToString());
            }
        }
    }

    private static async Task SendAsync(NamedPipeServerStream server, string response, CancellationToken cancellationToken)
    {
        // Replies are UTF-8 text ended by CRLF and flushed at once, so a line read on the client
        // side can complete.
        byte[] msg = Encoding.UTF8.GetBytes(response + "\r\n");
        await server.WriteAsync(msg, cancellationToken).ConfigureAwait(false);
        await server.FlushAsync(cancellationToken).ConfigureAwait(false);
    }

    private string NamedPipeName { get; }
    private Lazy<ICommandsExecutorManager> CommandsExecutor { get; }

    public Task ListenTask { get; private set; }

    public void Dispose()
    {
        _lifetime.Dispose();
    }
}
