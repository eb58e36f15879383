/*
 * Framing delegates: one callback per complete message with its header and body, plus synchronous
 * and asynchronous reads that return a byte count.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Networking
{
	internal delegate void NewMessageDelegate(byte[] header, byte[] body);
	internal delegate int ReadDelegate(byte[] buffer, int offset, int count);
	internal delegate Task<int> ReadAsyncDelegate(byte[] buffer, int offset, int count, CancellationToken cancellationToken);
}
