using AnalyticsServer;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using Xunit;

namespace ConfigGUI.Tests;

/// <summary>
/// Alarm rules for gestures and class counting: the rule pages create a rule on the server
/// from the dialog's choices, then list the rules and read each one back, hiding the deleted ones,
/// and edit or delete a rule by its id.
/// </summary>
public class GestureAndCountingRulesTests
{
    private static async Task<(Server, AnalyticServiceHttp, RequestParameters)> ConnectAsync()
    {
        var server = new Server("admin", "secret");
        var uri = await server.StartAsync();
        var parameters = new RequestParameters { ServerAddress = uri, Timeout = TimeSpan.FromSeconds(10), User = AnonymousUser.User };
        var service = await AnalyticServiceHttp.CreateAsync(parameters, CancellationToken.None);
        await service.JwtAuthPostAsync(service.RequestParameters.With(p => p.User = new ServerUser("admin", "secret")), CancellationToken.None);
        return (server, service, new RequestParameters { ServerAddress = uri, Timeout = TimeSpan.FromSeconds(10) });
    }

    [Fact]
    public async Task AGestureRuleIsCreatedReadBackEditedAndDeleted()
    {
        var (server, service, parameters) = await ConnectAsync();
        await using var _ = server;
        var staff = new PersonGroup { ID = "7", Name = "Staff" };
        var gate = new ChannelsGroup("3", "Gate", null);

        var created = await service.GestureConditions.CreateAsync(GestureCondition.Create("Hands up", null,
            new GestureConditionRequest(PersonGesture.HandsUp, [staff], [gate], TimeSpan.FromSeconds(5), false)), parameters, CancellationToken.None);
        var read = await service.GestureConditions.ReadAsync(
            Assert.Single(await service.GestureConditions.ReadAllDescriptionsAsync(parameters, CancellationToken.None)).Id, parameters, CancellationToken.None);

        Assert.Equal(created.Id, read.Id);
        Assert.False(read.IsDeleted);
        Assert.Equal((PersonGesture.HandsUp, "7", "3", TimeSpan.FromSeconds(5)),
            (read.Gesture, Assert.Single(read.PersonGroups).ID, Assert.Single(read.ChannelGroups).Id, read.ReactionTime));
        Assert.True(await service.GestureConditions.UpdateAsync(read.Id, new GestureCondition(read.Id, "Left hand up", null,
            new GestureConditionRequest(PersonGesture.LeftHandUp, [], [gate], read.ReactionTime, false)), parameters, CancellationToken.None));
        Assert.Equal(PersonGesture.LeftHandUp, (await service.GestureConditions.ReadAsync(read.Id, parameters, CancellationToken.None)).Gesture);
        Assert.True(await service.GestureConditions.DeleteAsync(read.Id, parameters, CancellationToken.None));
        Assert.Empty(await service.GestureConditions.ReadAllDescriptionsAsync(parameters, CancellationToken.None));
    }

    [Fact]
    public async Task AClassCountingRuleKeepsItsBoundAndGroup()
    {
        var (server, service, parameters) = await ConnectAsync();
        await using var _ = server;

        var created = await service.ClassCountingCondition.CreateAsync(ClassCountingCondition.Create("Crowd", null,
            new ClassCountingConditionRequest(ObjectClassType.Human, 3, TimeSpan.FromMinutes(1), new ChannelsGroup("3", "Gate", null),
                ClassCountingConditionType.Max, false)), parameters, CancellationToken.None);
        var read = await service.ClassCountingCondition.ReadAsync(created.Id, parameters, CancellationToken.None);

        Assert.False(read.IsDeleted);
        Assert.Equal((ObjectClassType.Human, 3, ClassCountingConditionType.Max, "3"), (read.ClassType, read.Value, read.ConditionType, read.Group.Id));
    }
}
