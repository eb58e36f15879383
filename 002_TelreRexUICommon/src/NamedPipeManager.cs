/*
 * Sends text between processes over a named local pipe. The server loop accepts one connection,
 * reads everything the client sends until it disconnects, and raises ReceiveString with that text;
 * Write connects as a client and sends one message. Each message uses its own connection, and only
 * one server under the name may wait at a time. StopServer cancels the single token shared by the
 * loop, its connection waits and its retry delays.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.UICommon
{
    public class NamedPipeManager
    {
        public event EventHandler<string>? ReceiveString;

        public string NamedPipeName { get; }
        readonly CancellationTokenSource _cancellationTokenSource = new();

        public NamedPipeManager(string name)
        {
            NamedPipeName = name ?? throw new ArgumentNullException(nameof(name));
        }
        
        public async Task StartServer()
        {
            var token = _cancellationTokenSource.Token;
            while (true)
            {
                try
                {
                    // StartServer's own awaits keep the caller's synchronization context, so
                    // ReceiveString handlers run on the thread that started the server if that
                    // thread has a context, such as the UI thread.
                    var text = await ReadMessageAsync(token);
                    OnReceiveString(text);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation ends the loop by leaving StartServer. Any other failure is
                    // written to the trace, and the loop retries after one second.
                    throw;
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e);
                    // The delay also watches the token, so stopping during the pause ends the loop
                    // as well.
                    await Task.Delay(TimeSpan.FromSeconds(1), token);
                }
            }
            // ReSharper disable once FunctionNeverReturns
        }

        async Task<string> ReadMessageAsync(CancellationToken cancellationToken)
        {
            // Because the instance limit is 1, creating a second server under the same name, in
            // this process or another, throws, and that error goes to the retry path above.
            using var server = new NamedPipeServerStream(NamedPipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte,
                PipeOptions.Asynchronous);
            await server.WaitForConnectionAsync(cancellationToken).ConfigureAwait(false);
            using var reader = new StreamReader(server);
            // ReadToEndAsync finishes only when the client closes its end, so one connection
            // carries exactly one message.
            return await reader.ReadToEndAsync().ConfigureAwait(false);
        }

        protected virtual void OnReceiveString(string text)
        {
            ReceiveString?.Invoke(this, text);
        }

        public void StopServer()
        {
            if (!_cancellationTokenSource.IsCancellationRequested)
            {
                _cancellationTokenSource.Cancel();
                // A second call finds cancellation already requested and does nothing.
                _cancellationTokenSource.Dispose();
            }
        }

        public async Task Write(string text, int connectTimeout = 300,
            CancellationToken cancellationToken = default)
        {
            using var client = new NamedPipeClientStream(".", NamedPipeName, PipeDirection.Out, PipeOptions.Asynchronous);
            // The timeout is in milliseconds, so by default the connect gives up if no server
            // accepts within 300 ms.
            await client.ConnectAsync(connectTimeout, cancellationToken).ConfigureAwait(false);
            if (!client.IsConnected)
            {
                throw new TimeoutException();
            }

            using var writer = new StreamWriter(client);
            // StreamWriter writes UTF-8 without a byte order mark, which the server's StreamReader
            // reads by default. Disposing the writer and client afterwards closes the pipe, and
            // that closing is what lets the server's ReadToEndAsync finish.
            await writer.WriteAsync(text).ConfigureAwait(false);
            await writer.FlushAsync().ConfigureAwait(false);
        }
    }
}
