using Microsoft.Extensions.DependencyInjection;
using TelreRex.EntityCatalog.SDK.Models;
using TelreRex.EntityCatalog.SDK.SignalR;
using TelreRex.EntityCatalog.SDK.Sys;
using Xunit;

namespace TelreRex.EntityCatalog.SDK.Tests;

public class SignalRNotificationsClientTests
{
    [Fact]
    public async Task Person_changes_arrive_through_the_registered_notifications_client()
    {
        await using var host = await CatalogHost.StartAsync();
        await using var services = new ServiceCollection()
            .AddSignalRNotifications(options =>
            {
                options.BaseAddress = host.BaseAddress;
                options.AccessTokenProvider = CatalogHost.TokenAsync;
            })
            .BuildServiceProvider();
        var notifications = services.GetRequiredService<ISignalRNotificationsClient>();
        var created = new TaskCompletionSource<EntityCatalogChangeNotification>();
        var updated = new TaskCompletionSource<EntityCatalogChangeNotification>();
        notifications.PersonCreated += (_, change) => Task.FromResult(created.TrySetResult(change));
        notifications.PersonUpdated += (_, change) => Task.FromResult(updated.TrySetResult(change));
        await notifications.StartAsync();

        var position = await host.Client.CreatePositionAsync(new CreatePositionRequest("Guard"));
        var person = await host.Client.CreatePersonAsync(new CreatePersonRequest("Orlov", "Oleg", "Olegovich", PersonGender.Male,
            CatalogHost.Photo([5], "o.jpg"), PositionId: position.Id));
        await host.Client.UpdatePersonAsync(person.Id, new UpdatePersonRequest(LastName: "Orlova", PositionId: Optional<Guid>.Null));

        var creation = await created.Task.WaitAsync(TimeSpan.FromSeconds(10));
        var change = await updated.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(("person.created", person.Id, "Guard"), (creation.EventName, creation.Person?.Id, creation.Person?.Position?.Name));
        Assert.Equal(("Orlova", true, null), (change.PersonChanges?.LastName, change.PersonChanges?.PositionChanged, change.PersonChanges?.Position));
        Assert.Null(change.PersonChanges?.FirstName);
    }
}
