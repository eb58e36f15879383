using TelreRex.Client.SDK;
using Xunit;

namespace TelreRex.Client.Models.Tests;

/// <summary>
/// The watch of a connected plug-in server (the analytics and unified-video servers poll their status).
/// </summary>
public class StatusCheckerTests
{
    public sealed class Status(int value) : JsonComparer<Status>
    {
        public int Value { get; } = value;
    }

    private sealed class Checker(ErrorsContainer errors, Func<Status?> poll)
        : StatusCheckerBase<Status>(new ConnectionErrors(errors), new LicenseErrors(errors))
    {
        protected override TimeSpan Period => TimeSpan.FromMilliseconds(10);

        public override Task<Status?> GetStatusAsync(CancellationToken cancellationToken) => Task.FromResult(poll());
    }

    [Fact]
    public async Task ChangedStatus_IsTold_AndAServerThatStopsAnswering_IsLost()
    {
        var errors = new ErrorsContainer();
        var answers = new Queue<Func<Status?>>([() => new Status(1), () => new Status(2), () => throw new HttpRequestException("refused")]);
        int changes = 0, lost = 0;
        using var checker = new Checker(errors, () => answers.Count > 0 ? answers.Dequeue()() : null);

        checker.Start(new Status(1), () => changes++, () => lost++);

        await Wait.UntilAsync(() => Volatile.Read(ref lost) == 1);
        Assert.Equal(1, changes);
        Assert.Equal("refused", Assert.IsType<UnknownErrorDescriptor>(Assert.Single(errors.Errors)).Message);
    }
}
