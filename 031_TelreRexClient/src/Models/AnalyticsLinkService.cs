/*
 * Keeps a lookup from each enabled, realtime-capable channel to the analyzer channels whose
 * ExternalSource equals that channel's Marker, and raises IsAnalyzingChanged with a video channel
 * marker whenever that lookup may have changed. The constructor builds the lookup and then
 * subscribes to the provider's enabled-channel collection. Every Add, Remove or Reset rebuilds the
 * whole lookup before events fire, so handlers that call IsAnalyzing or GetAnalyzers see the new
 * state. Reads and rebuilds of _link go through _syncRoot, and Dispose detaches the collection
 * handler.
 */
using System.Collections.Specialized;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public sealed class AnalyticsLinkService : IAnalyticsLinkService
{
    private readonly object _syncRoot = new();
    /// <summary>
    /// Rebuilt from scratch by SetupLinks; keys are only channels with at least one analyzer, so a
    /// missing key means the channel is not analyzed.
    /// </summary>
    private readonly IDictionary<IServerChannel, IReadOnlyList<IServerChannel>> _link = new Dictionary<IServerChannel, IReadOnlyList<IServerChannel>>();

    private IChannelsProvider ChannelsProvider { get; }

    public event EventHandler<Marker>? IsAnalyzingChanged;
    
    public AnalyticsLinkService(IChannelsProvider channelsProvider)
    {
        ChannelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
        // Runs before the subscription below; the cast there throws InvalidCastException if
        // EnabledChannels does not implement INotifyCollectionChanged.
        Initialize();
        ((INotifyCollectionChanged)ChannelsProvider.EnabledChannels).CollectionChanged += Channels_CollectionChanged;
    }

    private void Initialize()
    {
        SetupLinks();

        lock (_syncRoot)
        {
            // Distinct keeps each analyzer to at most one event here; Cast<IAnalyzer> holds
            // because GetAnalyzersPairs puts only IAnalyzer instances into the lists.
            foreach (var source in _link.SelectMany(v => v.Value)
                         .Distinct()
                         .Cast<IAnalyzer>()
                         .Where(a => a.ExternalSource != null))
            {
                OnIsAnalyzingChanged(source.ExternalSource!);
            }
        }
    }

    private void SetupLinks()
    {
        lock (_syncRoot)
        {
            // Clearing and refilling inside one lock means readers never see a half-built map.
            _link.Clear();

            foreach (var pair in GetAnalyzersPairs(ChannelsProvider.EnabledChannels))
            {
                // Dictionary.Add throws ArgumentException if the sequence yields an equal key
                // twice.
                _link.Add(pair);
            }
        }
    }

    /// <summary>
    /// Unlike GetAnalyzers, this recomputes pairs from AllChannels on every call instead of reading
    /// _link, so disabled channels are covered too; matching is by reference, and a channel that
    /// has no analyzers or cannot do realtime video gets an empty array.
    /// </summary>
    public IReadOnlyList<IServerChannel> GetAllAnalyzersVeryVeryBad(IServerChannel channel)
    {
        foreach (var pair in GetAnalyzersPairs(ChannelsProvider.AllChannels))
        {
            if (ReferenceEquals(pair.Key, channel))
            {
                return pair.Value;
            }
        }
        return Array.Empty<IServerChannel>();
    }
    
    /// <summary>
    /// Lazy iterator: for each realtime-capable channel it collects the analyzers whose
    /// ExternalSource equals the channel's Marker and yields a pair only when there is at least
    /// one. Example: camera C with Marker M and analyzers A1 and A2, both with ExternalSource M,
    /// gives (C, [A1, A2]); an analyzer pointing at a marker no channel has appears under no key.
    /// </summary>
    private static IEnumerable<KeyValuePair<IServerChannel, IReadOnlyList<IServerChannel>>> GetAnalyzersPairs(IReadOnlyCollection<IServerChannel> channels)
    {
        // Materialized once so each channel's filter scans this list instead of re-filtering all
        // channels.
        var analyzers = channels.OfType<IAnalyzer>().ToList();

        foreach (var channel in channels)
        {
            // анализ видеоархивов не имеет смысла
            if(!channel.CanRealtimeVideo)
                continue;

            var matchingAnalyzers = analyzers
                .Where(a => a.ExternalSource == channel.Marker)
                .Cast<IServerChannel>()
                .ToArray();

            if(matchingAnalyzers.Length != 0)
                yield return new KeyValuePair<IServerChannel, IReadOnlyList<IServerChannel>>(channel, matchingAnalyzers);
        }
    }

    private void Channels_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Captured before the rebuild so Reset can also notify channels that stopped being
        // analyzed.
        IReadOnlyList<IServerChannel> previous = GetAllAnalyzableChannel();
        SetupLinks();

        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:

                // Each added or removed channel is mapped to the video marker whose analysis it
                // affects; see IsAnalyzingChange.
                foreach (IServerChannel item in e.NewItems!)
                {
                    IsAnalyzingChange(item);
                }

                break;
            case NotifyCollectionChangedAction.Remove:

                foreach (IServerChannel item in e.OldItems!)
                {
                    IsAnalyzingChange(item);
                }

                break;
            case NotifyCollectionChangedAction.Replace:
            case NotifyCollectionChangedAction.Move:
                // Replace and Move are rejected rather than handled.
                throw new NotSupportedException();
            // Reset raises events for channels analyzed before or after the rebuild.
            case NotifyCollectionChangedAction.Reset:
                foreach (IServerChannel item in previous.Concat(GetAllAnalyzableChannel()).Distinct())
                {
                    OnIsAnalyzingChanged(item.Marker);
                }

                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// An analyzer reports its own ExternalSource; any other channel reports its own marker, but
    /// only if some analyzer points at it. A channel with no analyzer raises nothing.
    /// </summary>
    private void IsAnalyzingChange(IServerChannel serverChannel)
    {
        if (serverChannel is IAnalyzer analyzer && analyzer.ExternalSource != null)
        {
            OnIsAnalyzingChanged(analyzer.ExternalSource);
        }
        else
        {
            // Searches AllChannels, so an analyzer that is not enabled still causes the event.
            IAnalyzer? exist = ChannelsProvider.AllChannels
                .OfType<IAnalyzer>()
                .FirstOrDefault(ch => ch.ExternalSource == serverChannel.Marker);

            if (exist != null)
            {
                OnIsAnalyzingChanged(exist.ExternalSource);
            }
        }
    }

    public bool IsAnalyzing(IServerChannel channel)
    {
        lock (_syncRoot)
        {
            // The null check must come first because Dictionary.TryGetValue throws on a null key;
            // the nested lock in GetAnalyzers is fine because C# lock is reentrant on the same
            // thread.
            return channel != null && GetAnalyzers(channel).Count > 0;
        }
    }

    public IReadOnlyList<IServerChannel> GetAnalyzers(IServerChannel channel)
    {
        lock (_syncRoot)
        {
            if (_link.TryGetValue(channel, out IReadOnlyList<IServerChannel>? analyzers))
            {
                return analyzers;
            }

            return Array.Empty<IServerChannel>();
        }
    }

    /// <summary>
    /// Только все включённые.
    /// </summary>
    public IReadOnlyList<IServerChannel> GetAllAnalyzableChannel()
    {
        lock (_syncRoot)
        {
            // Copied under the lock so the caller's list is unaffected by later rebuilds.
            return _link.Keys.ToList();
        }
    }

    public IReadOnlyList<AnalyticsModule> GetChannelModules(IServerChannel channel)
    {
        IReadOnlyList<IServerChannel> analyzers = GetAnalyzers(channel);

        if (analyzers.Count < 1)
        {
            return Array.Empty<AnalyticsModule>();
        }

        // Concatenates every matching analyzer's Modules in analyzer order; for example, analyzers
        // with 2 and 1 modules give 3 entries.
        return analyzers.OfType<IAnalyzer>()
            .SelectMany(x => x.Modules)
            .ToArray();
    }

    public IReadOnlyList<AnalyticsDetectorSettings> GetChannelSettings(IServerChannel channel)
    {
        IReadOnlyList<IServerChannel> analyzers = GetAnalyzers(channel);

        if (analyzers.Count < 1)
        {
            return Array.Empty<AnalyticsDetectorSettings>();
        }

        // Same flattening as GetChannelModules, over Settings.
        return analyzers.OfType<IAnalyzer>()
            .SelectMany(x => x.Settings)
            .ToArray();
    }

    /// <summary>
    /// Априори заведомо предполагается, что один анализатор привязан к одному источнику.
    /// </summary>
    public IServerChannel? FindMatchingChannelRealtime(Marker sourceChannelMarker)
    {
        // The null! only silences the nullable warning for a non-nullable parameter; the check
        // itself is a plain null guard.
        if(sourceChannelMarker == null!)
            return null;

        // Заведомо проверяем только только активные каналы.
        return ChannelsProvider.FindEnabledChannel(sourceChannelMarker);
    }
    
    public IServerChannel? FindMatchingChannelArchive(Marker sourceChannelMarker)
    {
        if (sourceChannelMarker == null!)
            return null;

        // Counterpart of FindMatchingChannelRealtime that also returns channels that are not
        // enabled.
        return ChannelsProvider.FindAnyChannel(sourceChannelMarker);
    }

    private void OnIsAnalyzingChanged(Marker videoChannelMarker)
    {
        // Handlers run synchronously on the calling thread, which for Initialize is inside
        // _syncRoot.
        IsAnalyzingChanged?.Invoke(this, videoChannelMarker);
    }

    public void Dispose()
    {
        ((INotifyCollectionChanged)ChannelsProvider.EnabledChannels).CollectionChanged -= Channels_CollectionChanged;
    }
}
