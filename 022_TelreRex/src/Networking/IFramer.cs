/*
 * Splits received bytes into messages, each passed as header and body to NewMessageDelegate.
 * Callers either give it a read delegate (Process, ProcessAsync) or fill the segment from
 * GetCurrentBuffer and report the count to DataReceived.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Networking
{
	internal interface IFramer
	{
		int DataReceived(int bytesRead, NewMessageDelegate onNewMessage);
		ArraySegment<byte> GetCurrentBuffer();
		int Process(ReadDelegate readFunc, NewMessageDelegate onNewMessage);
		Task<int> ProcessAsync(ReadAsyncDelegate readFunc, NewMessageDelegate onNewMessage, CancellationToken cancellationToken);
	}
}
