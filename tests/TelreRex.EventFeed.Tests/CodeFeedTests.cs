using TelreRex.Client.SDK;
using TelreRex.EventFeed.ViewModels;
using Xunit;

namespace TelreRex.EventFeed.Tests;

/// <summary>
/// The code feed in certificate-verification mode reads its alarms from the verifications.
/// </summary>
public class CodeFeedTests
{
    [Fact]
    public async Task VerificationAlarmsAreFoundByIdThenLoadedFromEveryVerificationOfTheChannels()
    {
        var server = Marker.ForServer("analytics", "localhost");
        FindVerificationEventsRequest? sent = null;
        var verification = Fake<ICovidVerification>.Of(new Dictionary<string, Func<object?[], object?>>
        {
            ["FindVerificationEventsAsync"] = a => { sent = (FindVerificationEventsRequest)a[0]!; return Task.FromResult(new FindVerificationResponse(["v1", "v2"])); },
            ["GetAlarmEventsAsync"] = a => Task.FromResult(new VerificationAppearanceResponse(((GetVerificationEventsRequest)a[0]!).Ids
                .Select(id => new QrVerificationAlarmEvent(Marker.Empty, server) { ID = id }).ToList())),
        });
        var assistant = new CovidAssistant(_ => [verification]);

        var alarms = await assistant.GetCodeAlarmsAsync(new FindAlarmEventsRequestBase { CodesIds = ["code-7"], Count = 5 },
            [new TrackedAnalyticsChannel(Marker.ForCamera(server, 2), "door")], CancellationToken.None);

        Assert.Equal(["v1", "v2"], alarms.Select(x => x.ID));
        Assert.Equal(["code-7"], sent!.CodesIds);
        Assert.Equal(5, sent.Count);
    }
}
