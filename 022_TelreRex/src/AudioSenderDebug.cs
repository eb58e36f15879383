/*
 * Streams raw audio bytes to a camera over a hand-built HTTP POST on a plain TCP socket and prints
 * whatever the camera sends back to the console. The first SendAudioAsync call opens the
 * connection through CreateClient, which writes the request header and starts a background reader;
 * later calls reuse that socket and write the data in chunks, each followed by an "--audio"
 * boundary marker. One lock orders sends against Dispose, and one cancellation source ends both
 * the reader loop and any send in progress.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex
{
    public class AudioSenderDebug
    {
        private readonly object _syncRoot = new object();
        private readonly string host;
        private readonly int port;
        private readonly string login;
        private readonly string password;
        /// <summary>
        /// Cancelled by Dispose; this stops the console reader and makes the next chunk of a
        /// running send throw.
        /// </summary>
        private readonly CancellationTokenSource _lifetime;
        private TcpClient client;
        private bool disposed = false;
        private readonly int _cameraDependedChunkSize;

        public AudioSenderDebug(TelreRexChannel cam, int cameraDependedChunkSize)
        {
            _lifetime = new CancellationTokenSource();
            login = cam.UserName;
            password = cam.Password;
            host = cam.IPAddress;
            // A zero HTTP port on the channel is taken as unset, so port 80 is used.
            port = cam.PortHttp != 0 ? cam.PortHttp : 80;
            _cameraDependedChunkSize = cameraDependedChunkSize;
        }

        private TcpClient CreateClient()
        {
            // Credentials are escaped so characters such as & or = cannot split the query
            // parameters; a null login or password becomes an empty value.
            string query = $"/cgi-bin/transmitaudio_cgi?user={Uri.EscapeDataString(login ?? string.Empty)}&pwd={Uri.EscapeDataString(password ?? string.Empty)}";
            string headerText =
                    $"POST {query} HTTP/1.1\r\n" +
                    $"Connection: Keep-Alive\r\n" +
                    $"Content-Type: G.711U;boundary=audio\r\n" +
                    "\r\n";
            byte[] headerBytes = Encoding.ASCII.GetBytes(headerText);
            var tcp = new TcpClient(host, port) 
            { 
                NoDelay = true
            };
            var stream = tcp.GetStream();
            stream.Write(headerBytes, 0, headerBytes.Length);
            // The reader lives as long as the connection and only prints replies; it stops when a
            // read returns 0 bytes (the camera closed the stream) or the lifetime token is
            // cancelled.
            Task.Factory.StartNew(async () =>
            {
                var buff = new byte[4096];
                while (!_lifetime.IsCancellationRequested)
                {
                    var len = await stream.ReadAsync(buff, 0, buff.Length, _lifetime.Token);
                    if (len == 0)
                    {
                        break;
                    }
                    Console.Write(Encoding.UTF8.GetString(buff, 0, len));
                }
            }, _lifetime.Token);
            return tcp;
        }

        public Task SendAudioAsync(byte[] data, CancellationToken cancellationToken)
        {
            // The lazy connect and all chunk writes of one call happen under the lock, so chunks
            // from two concurrent calls never interleave on the socket.
            lock (_syncRoot)
            {
                if (disposed)
                {
                    return Task.FromResult(0);
                }
                // Once set, the same client is reused by every later call.
                if (client == null)
                {
                    client = CreateClient();
                }
                var networkStream = client.GetStream();
                int i = 0;
                while (i < data.Length)
                {
                    // Cancellation is checked only between chunks, so chunks already written stay
                    // sent.
                    _lifetime.Token.ThrowIfCancellationRequested();
                    cancellationToken.ThrowIfCancellationRequested();
                    // Example: 700 bytes with a chunk size of 320 go out as 320, 320 and 60 bytes,
                    // each followed by "--audio".
                    var buffLen = Math.Min(data.Length - i, _cameraDependedChunkSize);
                    networkStream.Write(data, i, buffLen);
                    i += buffLen;
                    byte[] audio = Encoding.ASCII.GetBytes("--audio");
                    networkStream.Write(audio, 0, audio.Length);
                }
            }
            // All work is done synchronously under the lock, so the returned task is already
            // complete.
            return Task.FromResult(0);
        }

        public void Dispose()
        {
            try
            {
                // Cancelling before taking the lock lets a send that holds the lock fail at its
                // next chunk and release it; a repeated Dispose finds the source already disposed,
                // hence the catch.
                _lifetime.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
            lock (_syncRoot)
            {
                if (disposed)
                {
                    return;
                }
                disposed = true;
                client?.Close();
                _lifetime.Dispose();
            }
        }
    }
}
