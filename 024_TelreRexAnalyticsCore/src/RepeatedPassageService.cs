/*
 * Flags license plates that pass a channel too often within its configured interval. For each
 * recognized plate it asks the plate repository for stored events of the same number on this
 * channel's marker within the window, and it builds a PassageExceededEvent when the count reaches
 * the limit. Settings come from the channel's post-processing, and only if the channel has a plate
 * or LPR detector. Stored repeated-passage ids are read through the repeated-passage repository.
 * Edits to a trace's number are passed to that repository, and EditRepeated is raised with any
 * events it reports as affected.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Helpers;

namespace TelreRex.Analytics.Core;

/// <summary>
/// Сервис для работы с повторными проездами.
/// </summary>
public class RepeatedPassageService : IRepeatedPassageService
{
    [NotNull] private readonly Configuration.IConfigurationManager _configurationManager;

    [NotNull] private readonly IChannelMarkerService _channelMarkerService;
    
    [NotNull] private readonly ILicensePlateRepository _licensePlateRepository;
    
    [NotNull] private readonly IRepeatedPassageRepository _repeatedPassageRepository;

    public RepeatedPassageService(
        [NotNull] Configuration.IConfigurationManager configurationManager,
        [NotNull] IChannelMarkerService channelMarkerService,
        [NotNull] ILicensePlateRepository licensePlateRepository,
        [NotNull] IRepeatedPassageRepository repeatedPassageRepository)
    {
        _configurationManager = configurationManager ?? throw new ArgumentNullException(nameof(configurationManager));
        _channelMarkerService = channelMarkerService ?? throw new ArgumentNullException(nameof(channelMarkerService));
        _licensePlateRepository = licensePlateRepository ?? throw new ArgumentNullException(nameof(licensePlateRepository));
        _repeatedPassageRepository = repeatedPassageRepository ?? throw new ArgumentNullException(nameof(repeatedPassageRepository));
    }

    /// <summary>
    /// Найти канал по Id.
    /// </summary>
    private bool TryGetChannel(int chanelId, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)][CanBeNull] out Channel channel)
    {
        // The channel is passed through the obsolete-property migration, and the migrated instance
        // is returned.
        if(_configurationManager.Channels.TryGetValue(chanelId, out channel))
        {
            channel = MigrateFromObsoletePropertiesHelper.MigrateFromParkingAndRepeatedPassages(channel);
            return true;
        }

        channel = null;
        return false;
    }
    
    /// <inheritdoc/>
    public async Task<RepeatedPassageInfo> ProcessAsync(int channelId, IEnumerable<LicensePlateRecognizedEvent> licensePlateEvents, CancellationToken cancellationToken)
    {
        // The result is ignored. A missing channel leaves channel null, which yields null
        // settings, and then the method returns null rather than an empty info.
        TryGetChannel(channelId, out var channel);
        RepeatedPassageSettings settings = ExtractRepeatPassageSettings(channel);
        if (!CanProcess(settings))
            return null;

        // The window ends at local now, not at the plate event's time. For example, a 10 minute
        // interval at 12:00 gives 11:50 to 12:00.
        var endTime = DateTime.Now;
        var startTime = endTime - settings.Interval;
        ChannelMarker marker = _channelMarkerService.GetMarker(channelId);
        
        var passageExceededEvents = new List<PassageExceededEvent>();
        foreach (var licensePlateEvent in licensePlateEvents)
        {
            // A NumberID that already produced an event in this batch is skipped. This is a linear
            // scan over the events built so far.
            if (passageExceededEvents.Select(x => x.TraceId).Contains(licensePlateEvent.NumberID))
                continue;
            
            // One repository query per plate event, matching the exact plate number on this
            // channel's marker only.
            FindCarEventsRequest request = new FindCarEventsRequest(new UnknownUser()) {
                StartTime = startTime,
                EndTime = endTime,
                Channels = new[] {marker},
                Filters = new FindCarEventsFilter {
                    Numbers = new IncludeExcludeRule<string> {
                        Include = new[] { licensePlateEvent.Number }
                    }
                }
            };
            
            var passesEvents = await _licensePlateRepository.FindEventsAsync(request, cancellationToken);
            var count = passesEvents.Count;
            // When the current event is not among the stored results, it is counted as well. For
            // example, with a limit of 3, two stored earlier passes give 2 + 1 = 3 and raise an
            // event. If the store already holds the current event, the count is 2 and nothing is
            // raised.
            if(passesEvents.All(x => x != licensePlateEvent.NumberID))
                count++; 
            
            // Settings are non-null here because CanProcess returned true.
            if (count < settings!.Count)
            {
                continue;
            }
            
            // PassesCount records only the stored match count, without the +1 added above.
            PassageExceededEvent passageExceededEvent = new PassageExceededEvent
            {
                Id = Guid.NewGuid(),
                IsRepeatedPassage = true,
                Timestamp = licensePlateEvent.EventTime,
                TraceId = licensePlateEvent.NumberID,
                PassesCount = passesEvents.Count,
                AvailableCount = settings.Count,
                Interval = settings.Interval.TotalSeconds,
                ChannelID = channelId
            };

            passageExceededEvents.Add(passageExceededEvent);
        }
        
        // The settings are attached even when no plate exceeded the limit.
        return new RepeatedPassageInfo(passageExceededEvents) { PassageSettings = settings };
    }

    public async Task<IReadOnlyList<Guid>> GetRepeatedPassagesAsync(GetCarEventsRequest getTracesRequest, CancellationToken cancellationToken)
    {
        var repeatedIds = await _repeatedPassageRepository.GetRepeatedPassagesAsync(getTracesRequest, cancellationToken);
        var passageExceededEvents = new List<Guid>();
        foreach (var traceId in repeatedIds)
        {
            passageExceededEvents.Add(traceId);
        }
        
        return passageExceededEvents;
    }

    public async Task ProcessCarTraceModificationAsync(CarTraceModification modifyRequest, CancellationToken cancellationToken)
    {
        var trace = modifyRequest.NewValue;
        IReadOnlyList<PassageExceededEvent> affectedEvents = Array.Empty<PassageExceededEvent>();
        if (trace.Number != modifyRequest.OldValue.Number)
        {
            // Only a change of plate number reaches the repository. Other trace edits leave
            // affectedEvents empty.
            affectedEvents = await _repeatedPassageRepository.ModifyRepeatedPassageAsync(modifyRequest, cancellationToken);
        }
        
        // The event is raised only when the repository reported affected events.
        if(affectedEvents.Count > 0)
            this.EditRepeated?.Invoke(this, affectedEvents);
    }

    private static bool CanProcess(RepeatedPassageSettings settings)
    {
        // Null settings count as disabled.
        return settings?.IsEnabled ?? false;
    }
    
    private static RepeatedPassageSettings ExtractRepeatPassageSettings(Channel channel)
    {
        if (channel is null)
            return null;

        // Without a plate detector or an LPR detector, the settings are null even if
        // RepeatedPassage is configured.
        var markerDetector = channel.Analytics.Detectors.OfType<PlateDetectorSettings>().FirstOrDefault();
        var lprDetector = channel.Analytics.Detectors.OfType<LicensePlateRecognitionDetectorSettings>().FirstOrDefault();
        if (markerDetector is null && lprDetector is null)
            return null;

        return channel.PostProcessing?.RepeatedPassage;
    }
    
    /// <summary>
    /// Событие на редактирование повторных проездов.
    /// </summary>
    public event EventHandler<IReadOnlyList<PassageExceededEvent>> EditRepeated;
}
