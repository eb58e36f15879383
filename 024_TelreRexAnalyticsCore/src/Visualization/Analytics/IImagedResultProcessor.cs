namespace TelreRex.Analytics.Core.Visualization.Analytics;

/// <summary>
/// A consumer of the bus's messages with their pictures (ImagedBusMessage), which it is handed
/// with the action that gives the message back; its inbound capacity follows the number of
/// channels. On the bus it stands as any frame result processor, its capacity taken for one
/// channel and each message handed on with nothing to give back.
/// </summary>
public interface IImagedResultProcessor : IFrameResultProcessor
{
    int GetCalcInboundCapacity(int maxChannelsCount);

    TimeSpan MinPostInterval { get; }

    void Process(IBusMessage message, Action releaseMessage);

    int IFrameResultProcessor.InboundCapacity => GetCalcInboundCapacity(1);

    void IMessageProcessor<IBusMessage>.Process(IBusMessage message) => Process(message, () => { });
}
