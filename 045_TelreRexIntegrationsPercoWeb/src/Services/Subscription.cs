using System.Collections.Concurrent;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Events;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Integrations.PercoWeb.Interfaces;
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

namespace TelreRex.Integrations.PercoWeb.Services;

/// <summary>
/// The event stream of one analytics server for some of its channels. A wait ends true when the
/// channel's camera identifies the person (a face of the analytics person whose info is the
/// person's id, as the synchronizer adds them) or reads one of the plates; false when the timeout
/// passes first; null when the stream breaks.
/// </summary>
public sealed class Subscription : ISubscription
{
    private readonly Uri _uri;
    private readonly string _login;
    private readonly AnalyticServiceHttp _service;
    private readonly CancellationTokenSource _cancellationTokenSource = new();
    private readonly ConcurrentDictionary<Waiter, byte> _waiters = new();
    private readonly ConcurrentDictionary<string, Task<string?>> _personsInfo = new();
    private readonly Task _reading;

    public Subscription(Uri uri, string login, AnalyticServiceHttp service, IReadOnlyList<uint> channelsIndexes)
    {
        _uri = uri;
        _login = login;
        _service = service;
        ChannelsIndexes = channelsIndexes;
        LastUseDateTime = DateTime.UtcNow;
        var reader = new EventsStreamReader(uri, service.GetBearer(), new EventsStreamFilter
        {
            ChannelFilters = [.. channelsIndexes.Select(r => new ChannelFilter { ChannelID = (int)r })]
        });
        reader.EventReceived += (_, analyticsEvent) =>
        {
            foreach (var waiter in _waiters.Keys.Where(r => r.ChannelIndex == analyticsEvent.ChannelID))
                _ = MatchAsync(waiter, analyticsEvent);
        };
        _reading = ReadAsync(reader);
    }

    public DateTime LastUseDateTime { get; private set; }

    public IReadOnlyList<uint> ChannelsIndexes { get; }

    public bool IsAlive => !_reading.IsCompleted;

    public Task<bool?> WaitUntilPersonAppearsAsync(uint personId, uint channelIndex, IWaitUntilReporter waitUntilReporter, TimeSpan waitTimeout, CancellationToken cancellationToken) =>
        WaitAsync(personId, [], channelIndex, waitUntilReporter, waitTimeout, cancellationToken);

    public Task<bool?> WaitUntilCarAppearsAsync(IReadOnlyList<string> numbers, uint channelIndex, IWaitUntilReporter waitUntilReporter, TimeSpan waitTimeout, CancellationToken cancellationToken) =>
        WaitAsync(null, numbers, channelIndex, waitUntilReporter, waitTimeout, cancellationToken);

    public Task<bool?> WaitUntilPersonOrCarAppearsAsync(uint personId, IReadOnlyList<string> numbers, uint channelIndex, IWaitUntilReporter waitUntilReporter, TimeSpan waitTimeout, CancellationToken cancellationToken) =>
        WaitAsync(personId, numbers, channelIndex, waitUntilReporter, waitTimeout, cancellationToken);

    private async Task<bool?> WaitAsync(uint? personId, IReadOnlyList<string> numbers, uint channelIndex, IWaitUntilReporter waitUntilReporter, TimeSpan waitTimeout, CancellationToken cancellationToken)
    {
        LastUseDateTime = DateTime.UtcNow;
        var waiter = new Waiter(personId, numbers, channelIndex, waitUntilReporter);
        _waiters.TryAdd(waiter, 0);
        try
        {
            if (_reading.IsCompleted)
                Break(waiter);
            return await waiter.Appeared.Task.WaitAsync(waitTimeout, cancellationToken);
        }
        catch (TimeoutException)
        {
            waitUntilReporter.Timeout();
            return false;
        }
        finally
        {
            _waiters.TryRemove(waiter, out _);
            LastUseDateTime = DateTime.UtcNow;
        }
    }

    private async Task MatchAsync(Waiter waiter, AnalyticsEvent analyticsEvent)
    {
        try
        {
            var appeared = analyticsEvent switch
            {
                FaceIdentifiedEvent face => waiter.PersonId is { } personId && await GetPersonInfoAsync(face.PersonID) == personId.ToString(),
                LicensePlateRecognizedEvent plate => waiter.Numbers.Contains(plate.Number, StringComparer.OrdinalIgnoreCase),
                _ => false
            };
            if (appeared)
                waiter.Appeared.TrySetResult(true);
        }
        catch (Exception exception)
        {
            AnalyticsServersManager.Report(exception, _uri, _login, waiter.Reporter);
        }
    }

    /// <summary>
    /// The info of an identified analytics person, asked once per person, again after a failure.
    /// </summary>
    private async Task<string?> GetPersonInfoAsync(string analyticsPersonId)
    {
        var info = _personsInfo.GetOrAdd(analyticsPersonId, async id => (await _service.FaceRecognition.GetPersonAsync(id, _cancellationTokenSource.Token))?.Information);
        try
        {
            return await info;
        }
        catch
        {
            _personsInfo.TryRemove(analyticsPersonId, out _);
            throw;
        }
    }

    private async Task ReadAsync(EventsStreamReader reader)
    {
        try
        {
            await Task.Yield();
            await reader.StartAsync(_cancellationTokenSource.Token);
        }
        catch (Exception)
        {
        }
        foreach (var waiter in _waiters.Keys)
            Break(waiter);
    }

    private void Break(Waiter waiter)
    {
        if (waiter.Appeared.TrySetResult(null))
            waiter.Reporter.AnalyticsServerConnectionError(_uri);
    }

    public void Dispose() => _cancellationTokenSource.Cancel();

    private sealed class Waiter(uint? personId, IReadOnlyList<string> numbers, uint channelIndex, IWaitUntilReporter reporter)
    {
        public uint? PersonId { get; } = personId;
        public IReadOnlyList<string> Numbers { get; } = numbers;
        public uint ChannelIndex { get; } = channelIndex;
        public IWaitUntilReporter Reporter { get; } = reporter;
        public TaskCompletionSource<bool?> Appeared { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
    }
}
