/*
 * Pairs gesture reactions with identified faces under each active gesture condition. Each face and
 * gesture is buffered per channel in a concurrent dictionary for about 30 seconds, and a timer
 * sweeps out expired entries every 5 seconds. ProcessAsync picks the conditions whose channel
 * groups overlap the channel's groups. It matches the new gestures against buffered faces and the
 * new faces against buffered gestures across every channel sharing a condition group. Person
 * lookups through the face service decide whether a face belongs to one of the condition's person
 * groups. Conditions and channel groups are reloaded on change events, and Dispose unsubscribes
 * and stops the timer.
 */
using System.Collections.Concurrent;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core.Services;

public class GestureConditionService : IGestureConditionService, IDisposable
{
    /// <summary>
    /// Time an event stays buffered from when it is added; with the 5-second sweep an event can
    /// live up to about 35 seconds, so a ReactionTime longer than this still finds nothing older.
    /// </summary>
    private static readonly TimeSpan ExpirationTime = TimeSpan.FromSeconds(30);
    private static readonly TimeSpan CheckPeriod = TimeSpan.FromSeconds(5);
    
    /// <summary>
    /// A new UnknownUser is made on every read; it is only passed as the requesting user of
    /// GetPersonsRequest.
    /// </summary>
    private static AuthorizedUser User => new UnknownUser();

    private readonly IRepository<GestureCondition, AlarmConditionDescription> _conditionRepository;
    private readonly CancellationTokenSource _lifetime;
    private readonly Lazy<IPersonManagementService> _faceService;
    private readonly List<GestureCondition> _conditions;
    private readonly IConfigurationManager _configManager;
    /// <summary>
    /// Keyed by event ID, so re-adding an event with the same ID overwrites it and restarts its
    /// expiry; faces and gestures share this one buffer.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, (int ChannelId, FrameEvent Event ,DateTime ExpirationTime)> _eventDictionary;
    private readonly ILogger<GestureConditionService> _logger;
    /// <summary>
    /// Maps channel ID to its group IDs; the whole dictionary is replaced on each channel change
    /// rather than edited, and a group list may be null, which readers treat as empty.
    /// </summary>
    private Dictionary<int, IReadOnlyList<Guid>> _channels;
    private readonly Timer _cleanupTimer;

    /// <summary>
    /// Reads the conditions and the channels' groups now and again on each change, and sweeps the
    /// expired events every few seconds.
    /// </summary>
    public GestureConditionService(IRepository<GestureCondition, AlarmConditionDescription> conditionRepository,
        Lazy<IPersonManagementService> faceService, IConfigurationManager configManager, ILogger<GestureConditionService> logger)
    {
        _conditionRepository = conditionRepository ?? throw new ArgumentNullException(nameof(conditionRepository));
        _faceService = faceService ?? throw new ArgumentNullException(nameof(faceService));
        _configManager = configManager ?? throw new ArgumentNullException(nameof(configManager));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _lifetime = new CancellationTokenSource();
        _conditions = new List<GestureCondition>();
        _eventDictionary = new ConcurrentDictionary<Guid, (int ChannelId, FrameEvent Event, DateTime ExpirationTime)>();
        GetChannelGroups();
        _configManager.ChannelsChanged += ConfigManager_CurrentConfigurationChanged;
        _conditionRepository.ItemsChanged += GestureConditionRepositoryOnItemsChanged;
        // The read is async void, so the constructor returns before it finishes; until then
        // ProcessAsync finds no conditions but still buffers events.
        GetGestureConditions();
        // The first sweep runs one period after construction and then every period.
        _cleanupTimer = new Timer(CleanupExpiredEvents, null, CheckPeriod, CheckPeriod);
    }

    private void ConfigManager_CurrentConfigurationChanged(IReadOnlyDictionary<int, Channel> a) => 
        GetChannelGroups();

    private void GetChannelGroups() =>
        _channels = _configManager.Channels.ToDictionary(channel => channel.Key, channel => channel.Value.ChannelsGroupsIds);

    private void GestureConditionRepositoryOnItemsChanged(EntityOperation _, AlarmConditionDescription __) => 
        GetGestureConditions();

    /// <summary>
    /// The caller gets control back at the first await; a failed read is only logged and leaves the
    /// previous list in place, because the list is cleared only after the read succeeds.
    /// </summary>
    private async void GetGestureConditions()
    {
        try
        {
            var gestureConditions = await _conditionRepository.ReadAllAsync(_lifetime.Token);

            // The list is cleared and refilled in place under a lock, and ProcessAsync reads a
            // copy taken under the same lock.
            lock (_conditions)
            {
                _conditions.Clear();
                
                foreach (var gestureCondition in gestureConditions)
                {
                    if (gestureCondition.IsDeleted) continue;
                    
                    _conditions.Add(gestureCondition);
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(GetGestureConditions) + "() failed.");
        }
    }

    public async Task<IReadOnlyList<GestureConditionEvent>> ProcessAsync(int channelId, 
        IReadOnlyList<GestureReactionEvent> gestureReactionEvents,
        IReadOnlyList<FaceIdentifiedEvent> faceIdentifiedEvents,
        CancellationToken cancellationToken)
    {
        // With nothing to match or buffer, the call returns before touching the channel map.
        if(gestureReactionEvents.Count == 0 && faceIdentifiedEvents.Count == 0) return [];
        
        List<GestureConditionEvent> gestureConditionEvents = [];
        
        // A channel missing from the configuration gets no matches and none of its events are
        // buffered.
        if(!_channels.TryGetValue(channelId, out var channelGroups))
            return [];
        
        // Faces are buffered before matching and gestures after it, so a pair within this batch
        // is found once, from the gesture side.
        AddEventsToDict(channelId, [..faceIdentifiedEvents]);
        
        List<GestureCondition> currentConditions;
        lock (_conditions) currentConditions = _conditions.ToList();
        // A condition applies when one of its channel groups is among this channel's groups; a
        // channel with null groups matches no condition.
        var conditions = currentConditions.Where(x => x.ChannelGroups
            .Select(g => g.Id)
            .Intersect(channelGroups ?? Array.Empty<Guid>()).Any());
        
        foreach (var condition in conditions)
        {
            // Every configured channel sharing a group with the condition, so a face seen on
            // channel 1 can pair with a gesture on channel 2 when both channels belong to one of
            // the condition's groups.
            var conditionChannels = _channels
                .Where(x => (x.Value ?? Array.Empty<Guid>()).Intersect(condition.ChannelGroups.Select(g => g.Id)).Any())
                .Select(x => x.Key)
                .ToList();
            
            foreach (var gestureEvent in gestureReactionEvents)
            {
                var faceEvents = await ProcessGestureEventAsync(gestureEvent, condition, conditionChannels, cancellationToken);
                
                if(faceEvents.Count == 0)
                    continue;
                
                // One result per matching face; in both branches the gesture trigger comes before
                // the face trigger.
                gestureConditionEvents.AddRange(faceEvents
                    .Select(faceEvent => new GestureConditionEvent(condition, 
                        gestureEvent.Gesture,
                        new TriggerConditionEvent(gestureEvent.ID, gestureEvent.EventTime), 
                        faceEvent, 
                        condition.ChannelGroups)));
            }

            // Faces of this batch match only gestures buffered earlier, as this batch's gestures
            // are buffered after matching.
            foreach (var faceEvent in faceIdentifiedEvents)
            {
                var gestureEvents = await ProcessFaceEventAsync(faceEvent, condition, conditionChannels, cancellationToken);

                if(gestureEvents.Count == 0)
                    continue;
                
                gestureConditionEvents.AddRange(gestureEvents
                    .Select(gestureEvent => new GestureConditionEvent(condition, 
                        condition.Gesture, 
                        gestureEvent, 
                        new TriggerConditionEvent(faceEvent.ObjectID, faceEvent.EventTime), 
                        condition.ChannelGroups)));
            }
        }

        // Buffered with the channel they arrived on, so later batches on any channel of a shared
        // condition can match them.
        AddEventsToDict(channelId, [..gestureReactionEvents]);

        return gestureConditionEvents;
    }

    private void AddEventsToDict(int channelId, IReadOnlyList<FrameEvent> events)
    {
        foreach (var frameEvent in events)
        {
            AddItem(channelId, frameEvent);
        }
    }

    /// <summary>
    /// Looks up the face's person and requires that it belongs to one of the condition's person
    /// groups. It then returns every buffered gesture of the condition's type on the condition's
    /// channels within the window. A failed or empty lookup yields no matches.
    /// </summary>
    private async Task<IReadOnlyList<TriggerConditionEvent>> ProcessFaceEventAsync(FaceIdentifiedEvent faceEvent, 
        GestureCondition condition, IReadOnlyList<int> conditionChannels, CancellationToken cancellationToken)
    {
        FaceClassProperties person = null;
        
        try
        {
            person = await _faceService.Value.GetPersonAsync(new GetPersonDataRequest(faceEvent.PersistentID, false), cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "_faceService.GetPersonAsync failed.");
        }
        
        if(person == null)
            return [];
        
        if(!person.Groups.Select(g => g.ID).Intersect(condition.PersonGroups.Select(g => g.ID)).Any())
            return [];
        
        // The window has only a lower bound: for a face at 12:00:10 and a ReactionTime of 5
        // seconds, buffered gestures from 12:00:05 on qualify, including ones later than the face.
        return _eventDictionary.Values
            .Where(x => x.Event is GestureReactionEvent ev 
                        && conditionChannels.Contains(x.ChannelId)
                        && ev.Gesture == condition.Gesture
                        && ev.EventTime >= faceEvent.EventTime - condition.ReactionTime)
            .Select(x => new TriggerConditionEvent(x.Event.ID, x.Event.EventTime))
            .ToList();
    }
    
    /// <summary>
    /// Skips gestures of another type and gathers buffered faces on the condition's channels within
    /// the window, including this batch's faces. It then resolves all their persons in one request
    /// and keeps the faces whose person is in a condition person group. A failed request leaves the
    /// person list empty, so nothing matches.
    /// </summary>
    private async Task<IReadOnlyList<TriggerConditionEvent>> ProcessGestureEventAsync(GestureReactionEvent gestureEvent, 
        GestureCondition condition, IReadOnlyList<int> conditionChannels, CancellationToken cancellationToken)
    {
        if(gestureEvent.Gesture != condition.Gesture)
            return [];
        
        // For a gesture at 10:00:20 and a ReactionTime of 10 seconds, faces from 10:00:10 on
        // qualify, later faces included.
        var faceEvents = _eventDictionary.Values
            .Where(x => x.Event is FaceIdentifiedEvent ev 
                        && conditionChannels.Contains(x.ChannelId)
                        && ev.EventTime >= gestureEvent.EventTime - condition.ReactionTime)
            .Select(x => (FaceIdentifiedEvent)x.Event)
            .ToList();
        
        if(faceEvents.Count == 0)
            return [];
        
        IReadOnlyList<FaceClassProperties> persons = [];
        
        try
        {
            persons = await _faceService.Value
                .GetPersonsAsync(new GetPersonsRequest(User) { PersonsIDs = faceEvents
                        .Select(x => x.PersistentID)
                        .ToList()}, cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "_faceService.GetPersonsAsync failed.");
        }

        // Each qualifying face yields its own trigger, so several buffered faces of one person
        // give several results.
        return faceEvents
            .Where(ev => persons.Where(p => p.Groups.Select(g => g.ID)
                    .Intersect(condition.PersonGroups.Select(g => g.ID)).Any())
                .Select(p => p.ID).Contains(ev.PersistentID))
            .Select(x => new TriggerConditionEvent(x.ObjectID, x.EventTime))
            .ToList();
    }

    /// <summary>
    /// Runs on a timer thread and compares against DateTime.Now, the same clock AddItem stamps
    /// with; keys are collected first and removed afterwards.
    /// </summary>
    private void CleanupExpiredEvents(object state)
    {
        var expiredKeys = _eventDictionary
            .Where(kvp => kvp.Value.ExpirationTime <= DateTime.Now)
            .Select(kvp => kvp.Key)
            .ToList();

        foreach (var key in expiredKeys)
        {
            RemoveItem(key);
        }
    }

    /// <summary>
    /// Returns false when the key is already gone, which the sweep ignores.
    /// </summary>
    private bool RemoveItem(Guid key) => 
        _eventDictionary.TryRemove(key, out _);

    private void AddItem(int channelId, FrameEvent ev)
    {
        // Expiry counts from when the event is buffered, not from its EventTime.
        var expirationTime = DateTime.Now.Add(ExpirationTime);
        _eventDictionary[ev.ID] = (channelId, ev, expirationTime);
    }
    
    /// <summary>
    /// Unsubscribing comes first so no reload starts during teardown, and cancelling stops any
    /// pending repository read. Disposing the timer does not wait for a sweep already running.
    /// </summary>
    public void Dispose()
    {
        _conditionRepository.ItemsChanged -= GestureConditionRepositoryOnItemsChanged;
        _configManager.ChannelsChanged -= ConfigManager_CurrentConfigurationChanged;
        
        _lifetime.Cancel();  
        _lifetime.Dispose();
        
        _cleanupTimer?.Dispose();
    }
}
