/*
 * Sends G.711 u-law audio to a camera by wrapping it in a multipart-style HTTP POST body and
 * handing each batch to an OnvifInteractionSession. The session is created on the first send, and
 * only that first batch is prefixed with the request header from WriteHeader; later batches carry
 * only chunks and boundary markers. Each send is capped at 16 KB, built under a lock, and sent
 * with a token linked to both the caller's token and this sender's lifetime; any non-empty text
 * returned by the session is raised as an exception.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Messaging;

namespace TelreRex
{
    public class BewardAudioSender : IAudioSenderInternal, IDisposable
    {
        public bool IsSaveAudioRequired => true;
        public AudioStreamDescription AudioStreamDescription { get; }

        private const int CameraDependedChunkSize = 320;
        private readonly object _syncRoot = new object();
        private OnvifInteractionSession _session;
        private readonly TelreRexChannel _channel;
        private readonly Uri _uri;
        private readonly CancellationTokenSource _lifetime;
        private bool _disposed;

        public BewardAudioSender(TelreRexChannel channel)
        {
            // Construction throws ControlPermissionException when the channel cannot control the
            // camera.
            if (!channel.CanControlCamera)
            {
                throw new ControlPermissionException();
            }
            _lifetime = new CancellationTokenSource();
            _channel = channel;

            // Port 0 falls back to 80; the URI carries only host and port, while the request path
            // and query are written into the payload by WriteHeader.
            _uri = new UriBuilder {Host = _channel.IPAddress, Port = _channel.PortHttp == 0 ? 80 : _channel.PortHttp}.Uri;
            AudioStreamDescription = new AudioStreamDescription(
                AudioCodecType.G711ULaw,
                8,
                1,
                8000,
                CameraDependedChunkSize
            );
        }

        public void Dispose()
        {
            try
            {
                // Cancelling first aborts an in-flight SendAsync through the linked token; a
                // repeated Dispose hits an already disposed source, hence the catch.
                _lifetime.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
            lock (_syncRoot)
            {
                if (_disposed)
                {
                    return;
                }
                _disposed = true;
                _lifetime.Dispose();
                // The session is disposed and cleared under the lock, and sends that arrive
                // afterwards return early on the disposed flag.
                _session?.Dispose();
                _session = null;
            }
        }

        public async Task SendAudioAsync(byte[] data, CancellationToken cancellationToken)
        {
            // 16 * 1024 = 16384 bytes; a larger buffer throws OverflowException before anything is
            // written or a session is created.
            if (data.Length > (1024 * 16))
            {
                throw new OverflowException();
            }
            using (var stream = new MemoryStream())
            using (var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, cancellationToken))
            {
                Task<string> task;
                // Building the payload and starting SendAsync share one lock, so batches reach the
                // session in the order callers take the lock; the await happens outside it so the
                // lock is not held during I/O.
                lock (_syncRoot)
                {
                    if (_disposed)
                    {
                        return;
                    }
                    if (_session == null)
                    {
                        _session = new OnvifInteractionSession(_channel, 0);
                        // Only the first batch of a new session carries the POST header.
                        WriteHeader(stream);
                    }
                    byte[] audio = Encoding.ASCII.GetBytes("--audio");
                    int i = 0;
                    while (i < data.Length)
                    {
                        // Example: 1000 bytes are written as 320, 320, 320 and 40 bytes, with
                        // "--audio" after each.
                        var buffLen = Math.Min(data.Length - i, CameraDependedChunkSize);
                        stream.Write(data, i, buffLen);
                        i += buffLen;
                        stream.Write(audio, 0, audio.Length);
                    }
                    
                    task = _session.SendAsync(_uri, _channel.ChannelID, stream.ToArray(), combined.Token);
                }
                var content = await task.ConfigureAwait(false);
                // Null or empty text means success.
                if (!string.IsNullOrEmpty(content))
                {
                    throw new Exception(content);
                }
            }
        }

        private void WriteHeader(MemoryStream stream)
        {
            // A null login or password becomes an empty value; escaping keeps & or = from
            // splitting the query.
            var login = Uri.EscapeDataString(_channel.UserName ?? string.Empty);
            var password = Uri.EscapeDataString(_channel.Password ?? string.Empty);
            var query = $"/cgi-bin/transmitaudio_cgi?user={login}&pwd={password}";
            var headerText = $"POST {query} HTTP/1.1\r\n"
                             + $"Connection: Keep-Alive\r\n"
                             + $"Content-Type: G.711U;boundary=audio\r\n"
                             + "\r\n";
            var headerBytes = Encoding.ASCII.GetBytes(headerText);
            stream.Write(headerBytes, 0, headerBytes.Length);
        }
    }
}
