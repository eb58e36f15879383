using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Messaging;
using Xunit;

namespace TelreRex.Tests;

public class SessionMessageDispatcherTests
{
    [Fact]
    public void A_session_that_unsubscribes_a_channel_leaves_the_other_session_s_video()
    {
        using var dispatcher = new SessionMessageDispatcher(() => new NoRequests());
        var staying = new TelreRexFakeSession((_, _) => { }, _ => { }, default);
        var leaving = new TelreRexFakeSession((_, _) => { }, _ => { }, default);
        var frames = 0;
        staying.NewMessage += (_, _) => frames++;

        dispatcher.OnFakeSend(staying, new SubscribeVideoCommand(1), default, 2);
        dispatcher.OnFakeSend(leaving, new SubscribeVideoCommand(1), default, 2);
        dispatcher.OnFakeSend(leaving, new UnsubscribeVideoCommand(1), default, 2);
        dispatcher.Process(new JpegFrameBlock([0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0]));

        Assert.Equal(1, frames);
    }

    private sealed class NoRequests : IRequestDispatcher
    {
        public void SendRequest(ISerializableCommand request)
        {
        }

        public void Dispose()
        {
        }
    }
}
