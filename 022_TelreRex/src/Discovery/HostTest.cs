/*
 * Checks whether a TCP connection to an IP address or host name can be opened within a timeout.
 * The token source is created with msTimeout, so it cancels itself after that many milliseconds.
 * The connect task and that token go to MyTaskEx.HandleCancellationAsync. Neither overload returns
 * a value, so the outcome is carried by how the awaited task ends.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Utils;

namespace TelreRex.Discovery
{
    class HostTest
    {
        public async Task IsHostReachable(IPAddress ip, ushort port, int msTimeout)
        {
            // http://stackoverflow.com/questions/13128848/cancel-async-method-tcpclient-connectasync
            using (var cts = new CancellationTokenSource(msTimeout))
            using (var client = new System.Net.Sockets.TcpClient())
            {
                // Leaving the using blocks disposes the client and the token source, closing any
                // connection that was opened.
                await MyTaskEx.HandleCancellationAsync(client.ConnectAsync(ip, port), cts.Token).ConfigureAwait(false);
            }
        }

        public async Task IsHostReachable(string host, ushort port, int msTimeout)
        {
            // http://stackoverflow.com/questions/13128848/cancel-async-method-tcpclient-connectasync
            using (var cts = new CancellationTokenSource(msTimeout))
            using (var client = new System.Net.Sockets.TcpClient())
            {
                await MyTaskEx.HandleCancellationAsync(client.ConnectAsync(host, port), cts.Token).ConfigureAwait(false);
            }
        }
    }
}
