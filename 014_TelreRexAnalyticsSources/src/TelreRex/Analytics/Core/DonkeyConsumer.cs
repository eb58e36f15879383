/*
 * Test processor that imitates slow work. It releases each bus message, blocks the calling thread
 * for one second and then prints the message timestamp.
 */
using System.Net.Security;
using Microsoft.Extensions.Logging;

namespace TelreRex.Analytics.Core;

public class DonkeyConsumer : IFrameResultProcessor, IMessageProcessor<IBusMessage>
{
    public int GetCalcInboundCapacity(int maxChannelsCount) => 10;
    public TimeSpan MinPostInterval => TimeSpan.FromSeconds(1);

    public bool OnlyProcessedResults { get; } = true;

    public int InboundCapacity => GetCalcInboundCapacity(1);

    public void Process(IBusMessage message) => Process(message, () => { });

    public void Process(IBusMessage message, Action releaseMessage)
    {
        // The timestamp is read before releaseMessage, so nothing touches the message after
        // release.
        var timestamp = message.Timestamp;
        releaseMessage();
        Thread.Sleep(1000);
        Console.WriteLine($"I processed {timestamp:HH:mm:ss.fff}");
    }
}
