using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Exceptions;
using Xunit;

namespace TelreRex.Client.Models.Tests;

/// <summary>
/// The Client SDK's bases of the server plug-ins (005, 026, 046, 054).
/// </summary>
public class ServerPluginBasesTests
{
    private sealed class Frames : ImageQueue<(DateTime Time, bool IsKey, int KeyIndex)>
    {
        protected override DateTime Timestamp((DateTime Time, bool IsKey, int KeyIndex) image) => image.Time;

        protected override bool IsKeyFrame((DateTime Time, bool IsKey, int KeyIndex) image) => image.IsKey;

        protected override int GetKeyIndex((DateTime Time, bool IsKey, int KeyIndex) image) => image.KeyIndex;
    }

    [Fact]
    public void ImageQueue_DropsDeltaFramesWithoutTheirKeyFrame_AndMeasuresItsBacklog()
    {
        var queue = new Frames();
        var start = new DateTime(2024, 5, 1, 12, 0, 0);

        Assert.False(queue.TryAdd((start, false, 0)));
        Assert.True(queue.TryAdd((start.AddSeconds(1), true, 1)));
        Assert.True(queue.TryAdd((start.AddSeconds(2), false, 1)));
        Assert.False(queue.TryAdd((start.AddSeconds(3), false, 2)));
        Assert.True(queue.TryAdd((start.AddSeconds(4), true, 3)));

        Assert.Equal(3, queue.Count);
        Assert.Equal(2, queue.PacketsCount);
        Assert.Equal(TimeSpan.FromSeconds(3), queue.TimeDifference);
        Assert.True(queue.TryTake(out var oldest));
        Assert.Equal(start.AddSeconds(1), oldest.Time);
        Assert.Equal(1, queue.PacketsCount);

        queue.Clear();
        Assert.False(queue.TryAdd((start.AddSeconds(5), false, 3)));
        Assert.Equal(TimeSpan.Zero, queue.TimeDifference);
    }

    private sealed class Status(string name, int channels) : JsonComparer<Status>
    {
        public string Name { get; } = name;

        public int Channels { get; } = channels;
    }

    private sealed class Checker(params Status?[] answers)
        : StatusCheckerBase<Status>(new ConnectionErrors(new ErrorsContainer()), new LicenseErrors(new ErrorsContainer()))
    {
        private readonly Queue<Status?> _answers = new(answers);

        public int Requests { get; private set; }

        protected override TimeSpan Period => TimeSpan.FromMilliseconds(10);

        public override Task<Status?> GetStatusAsync(CancellationToken cancellationToken)
        {
            Requests++;
            return Task.FromResult(_answers.Count > 0 ? _answers.Dequeue() : new Status("device", 2));
        }
    }

    [Fact]
    public async Task StatusChecker_TellsOfAChangedStatus_AndGivesUpWhenTheServerDoesNotAnswer()
    {
        using var checker = new Checker(new Status("device", 2), new Status("device", 3), null);
        var changes = 0;
        var failed = new TaskCompletionSource();

        checker.Start(new Status("device", 2), () => changes++, () => failed.TrySetResult());
        await failed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        await Task.Delay(100);

        Assert.Equal(1, changes);
        Assert.Equal(3, checker.Requests);
        Assert.Equal(new Status("device", 3), checker.Status);
    }

    [Fact]
    public void ConnectionErrors_ClearTakesBackItsOwnErrorsOnly()
    {
        var container = new ErrorsContainer();
        var serverError = container.AddError(new UnknownErrorDescriptor("disk failure"));
        var errors = new ConnectionErrors(container);

        errors.AddUnauthorizedAccessError();
        errors.AddUnknownError(new InvalidOperationException("no answer"));

        Assert.IsType<UnauthorizedAccessErrorDescriptor>(container.Errors[1]);
        Assert.Equal("no answer", ((IErrorDescriptorWithMessage)container.Errors[2]).Message);
        errors.Clear();
        Assert.Equal([serverError], container.Errors);
    }

    [Fact]
    public void ErrorDescriptors_TellArchivePermissionFromOtherFailures()
    {
        var server = Marker.ForServer("telrerex", "host", 7000);

        Assert.IsType<ArchivePermissionErrorDescriptor>(ErrorDescriptorFactory.CreateFrom(new ArchivePermissionException(server)));
        Assert.IsType<PermissionErrorDescriptor>(ErrorDescriptorFactory.CreateFrom(new ControlPermissionException(server)));
        Assert.IsType<UnknownErrorDescriptor>(ErrorDescriptorFactory.CreateFrom(new ServerDisconnectedException(server)));
    }
}
