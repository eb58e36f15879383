/*
 * Plays sounds for incoming marker events according to a user-edited list of notification sources
 * that is persisted in settings storage. The constructor loads the model, watches its Sources
 * collection and item edits, and keeps one event subscription built from a snapshot of those
 * sources, rebuilding it whenever the set of markers or event types changes. Each incoming event
 * is first matched by marker and exact event type, then narrowed by a chain of per-event-type
 * filters, and every surviving source whose schedule is active queues its sound on the player. The
 * model is written back to storage just before each save, and Dispose detaches every handler and
 * the subscription.
 */
using Catel.Data;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.Models.Sound;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using TelreRex.UICommon.Helpers;

namespace TelreRex.Client.Models
{
	public class SoundNotificationService : IDisposable
	{
		private const string SectionName = "SoundNotificationSettings";

		/// <summary>
		/// Current event subscription; replaced as a whole by SetupSources, and null only until the
		/// constructor's first UpdateSources call.
		/// </summary>
		private IEventSubscription? _subscription;

		public SoundNotificationModel SoundNotificationModel { get; }

		private ISettingsStorage SettingsStorage { get; }

		private IEventSource EventSource { get; }

		private SoundManager SoundManager { get; }

		private SoundPlayer SoundPlayer { get; }

		private IScheduleOptions ScheduleOptions { get; }

		/// <summary>
		/// Array snapshot of the sources the live subscription was built from; OnNewEvent matches
		/// against this rather than the live collection.
		/// </summary>
		private IReadOnlyList<SoundNotificationSource> _currentSources = Array.Empty<SoundNotificationSource>();
		private readonly ChangeNotificationWrapper _sourcesChangeNotificationWrapper;

		public SoundNotificationService(IUserSettingsStorage settingsStorage, IEventSource eventSource, SoundManager soundManager, SoundPlayer soundPlayer, IScheduleOptions scheduleOptions)
		{
			SettingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
			EventSource = eventSource ?? throw new ArgumentNullException(nameof(eventSource));
			SoundManager = soundManager ?? throw new ArgumentNullException(nameof(soundManager));
			SoundPlayer = soundPlayer ?? throw new ArgumentNullException(nameof(soundPlayer));
			ScheduleOptions = scheduleOptions ?? throw new ArgumentNullException(nameof(scheduleOptions));

			// The model must exist before the wrapper is created, because the wrapper observes its
			// Sources collection.
			SoundNotificationModel = Deserialize();

			_sourcesChangeNotificationWrapper = new ChangeNotificationWrapper(SoundNotificationModel.Sources);
			_sourcesChangeNotificationWrapper.CollectionChanged += Sources_CollectionChanged;
			_sourcesChangeNotificationWrapper.CollectionItemPropertyChanged += SourceItem_PropertyChanged;

			// Builds the first subscription; without it no events arrive until the collection is
			// edited.
			UpdateSources();

			// Subscribed last so a save cannot serialize a half-built service.
			SettingsStorage.BeforeSave += SettingsStorage_BeforeSave;
		}

		private void Sources_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			UpdateSources();
		}

		private void SourceItem_PropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			// Only the marker and event type feed the subscription configuration, so only they
			// force a resubscribe; other edits, such as a new sound or group, reach OnNewEvent
			// directly because the snapshot holds the same source objects.
			if (e.PropertyName is nameof(SoundNotificationSource.SourceMarker) or nameof(SoundNotificationSource.EventType))
			{
				UpdateSources();
				return;
			}
		}

		private void UpdateSources()
		{
			// ToArray copies the list so later collection edits do not change what an in-flight
			// event iterates.
			var sources = SoundNotificationModel.Sources.ToArray();
			_currentSources = sources;

			SetupSources(sources);
		}

		private void SetupSources(IEnumerable<SoundNotificationSource> sources)
		{
			// The old subscription is closed before the new one is opened, so one event is not
			// delivered twice by both.
			CloseSubscription();
			CreateSubscription(sources);
		}

		private void CreateSubscription(IEnumerable<SoundNotificationSource> sources)
		{
			var sourceOptions = ConstructConfiguration(sources);

			_subscription = EventSource.Subscribe(sourceOptions);
			_subscription.NewEvent += OnNewEvent;
		}

		private void CloseSubscription()
		{
			if (_subscription is null)
				return;

			_subscription.NewEvent -= OnNewEvent;
			_subscription.Dispose();
		}

		/// <summary>
		/// Builds one configuration per distinct non-null marker, listing the event types of its
		/// sources. Example: sources (M, A), (M, B) and (null, A) give a single configuration for M
		/// with types [A, B]; the null-marker source is dropped, and so are null event types.
		/// </summary>
		private static IReadOnlyList<SubscriptionConfiguration> ConstructConfiguration(IEnumerable<SoundNotificationSource> sources)
		{
			var result = new List<SubscriptionConfiguration>();

			foreach (var group in sources.GroupBy(source => source.SourceMarker))
			{
				var marker = group.Key;
				if (marker is null)
					continue;

				var eventTypes = group.Select(source => source?.EventType).Where(type => type != null).ToList();

				var configuration = new SubscriptionConfiguration(marker, eventTypes);
				result.Add(configuration);
			}
			return result;
		}

		private void OnNewEvent(object? sender, MarkerEvent e)
		{
			// Matching is on the exact runtime type, so an event whose type derives from a
			// source's EventType does not match it.
			var matchedSources = _currentSources
				.Where(source => source.SourceMarker == e.Source)
				.Where(source => source.EventType == e.GetType());

			// Each filter below leaves the sequence unchanged unless the event is of its own type,
			// so at most one of them narrows it; the sequence stays lazy until the foreach.
			matchedSources = ProcessFaceEvents(matchedSources, e);
			matchedSources = ProcessCarEvents(matchedSources, e);
			matchedSources = ProcessWagonEvents(matchedSources, e);
			matchedSources = ProcessTextIntegrationEvents(matchedSources, e);
			matchedSources = ProcessCodeRecognizedEvents(matchedSources, e);
			matchedSources = ProcessGestureReactionEvents(matchedSources, e);
			matchedSources = ProcessPoseDetectedEvents(matchedSources, e);

			foreach (var source in matchedSources)
			{
				OnProcessSource(source);
			}
		}

		private static IEnumerable<SoundNotificationSource> ProcessFaceEvents(IEnumerable<SoundNotificationSource> sources, MarkerEvent e)
		{
			if (e is not FaceIdentifiedEvent faceEvent)
				return sources;

			// A source passes if it is an include-by-group source that fits the face, or an
			// exclude-groups source whose groups the face avoids.
			return sources.Where(x => GroupContains(x, faceEvent) || NotContainsPersonGroups(faceEvent, x));
		}

		private static bool GroupContains(SoundNotificationSource source, FaceIdentifiedEvent faceEvent)
		{
			if (!IsPersonGroupSource(source))
				return false;

			// An include source with no group ID set matches every identified face.
			if (source.GroupList?.ID == null)
				return true;

			return source.GroupList != null && faceEvent.Groups.Contains(source.GroupList.ID);
		}

		private static bool IsPersonExcludeGroupsSource(SoundNotificationSource source)
		{
			return source.GroupList?.ID == null && source.PersonGroups != null;
		}

		private static bool IsPersonGroupSource(SoundNotificationSource source)
		{
			return source.PersonGroups == null;
		}

		/// <summary>
		/// True only for an exclude-groups source (no GroupList ID, PersonGroups set) when the face
		/// has at least one group and none of them is among PersonGroups; a face with no groups
		/// never passes here.
		/// </summary>
		private static bool NotContainsPersonGroups(FaceIdentifiedEvent faceIdentifiedEvent, SoundNotificationSource source)
		{
			if (!IsPersonExcludeGroupsSource(source))
				return false;

			var faceGroups = faceIdentifiedEvent.Groups;
			if (faceGroups.Count == 0)
				return false;

			return !faceGroups.Intersect(source.PersonGroups!.Select(y => y.ID)).Any();
		}

		private static IEnumerable<SoundNotificationSource> ProcessCarEvents(IEnumerable<SoundNotificationSource> sources, MarkerEvent e)
		{
			if (e is not CarNumberRecognizedEvent carEvent)
				return sources;

			// The three tests below apply to mutually exclusive source kinds, as decided by
			// IsCarGroupSource, IsCarExcludeGroupsSource and IsCarNumberSource, so each source is
			// judged by exactly one of them.
			sources = sources.Where(source =>
				ContainsGroup(carEvent, source) ||
				NotContainsGroups(carEvent, source) ||
				IsNumber(carEvent, source));
			return sources;
		}

		private static IEnumerable<SoundNotificationSource> ProcessGestureReactionEvents(IEnumerable<SoundNotificationSource> sources, MarkerEvent e)
		{
			if (e is not GestureReactionEvent gestureEvent)
				return sources;
			sources = sources.Where(source =>
				source.ReactionName == GestureReactionDefaultNames.GetName(gestureEvent.Reaction));
			return sources;
		}

		private static IEnumerable<SoundNotificationSource> ProcessPoseDetectedEvents(IEnumerable<SoundNotificationSource> sources, MarkerEvent e)
		{
			if (e is not PoseDetectedEvent poseDetectedEvent)
				return sources;
			sources = sources.Where(source =>
				source.PoseName == PoseDetectedDefaultNames.GetName(poseDetectedEvent.Pose));
			return sources;
		}

		private static IEnumerable<SoundNotificationSource> ProcessWagonEvents(IEnumerable<SoundNotificationSource> sources, MarkerEvent e)
		{
			if (e is not WagonNumberEvent wagonEvent)
				return sources;

			sources = sources.Where(source =>
				IsWagonNumber(wagonEvent, source));
			return sources;
		}

		private static IEnumerable<SoundNotificationSource> ProcessTextIntegrationEvents(IEnumerable<SoundNotificationSource> sources, MarkerEvent e)
		{
			if (e is not TextIntegrationEvent textIntegrationEvent)
				return sources;

			sources = sources.Where(source => Matches(textIntegrationEvent, source));
			return sources;
		}

		private static IEnumerable<SoundNotificationSource> ProcessCodeRecognizedEvents(IEnumerable<SoundNotificationSource> sources, MarkerEvent e)
		{
			if (e is not CodeRecognizedEvent codeRecognizedEvent)
				return sources;

			sources = sources.Where(source => Matches(codeRecognizedEvent, source));
			return sources;
		}

		private static bool IsCarGroupSource(SoundNotificationSource source)
		{
			return source.CarGroup?.ID != null && source.CarGroups == null;
		}

		private static bool IsCarExcludeGroupsSource(SoundNotificationSource source)
		{
			return source.CarGroup?.ID == null && source.CarGroups != null;
		}

		/// <summary>
		/// Any source that is neither kind of group source, including one with both CarGroup ID and
		/// CarGroups set, is treated as a number source.
		/// </summary>
		private static bool IsCarNumberSource(SoundNotificationSource source)
		{
			return !IsCarGroupSource(source) && !IsCarExcludeGroupsSource(source);
		}

		private static bool ContainsGroup(CarNumberRecognizedEvent carEvent, SoundNotificationSource source)
		{
			if (!IsCarGroupSource(source))
				return false;

			return carEvent.Groups.Any(x => x == source.CarGroup!.ID);
		}

		private static bool NotContainsGroups(CarNumberRecognizedEvent carEvent, SoundNotificationSource source)
		{
			if (!IsCarExcludeGroupsSource(source))
				return false;

			var carGroups = carEvent.Groups;
			if (carGroups.Count == 0)
				return false;

			// Same rule as for faces: passes only when the car has groups and none overlap
			// CarGroups.
			return !carGroups.Intersect(source.CarGroups!.Select(y => y.ID)).Any();
		}

		private static bool IsNumber(CarNumberRecognizedEvent carEvent, SoundNotificationSource source)
		{
			if (!IsCarNumberSource(source))
				return false;

			// An empty CarNumber matches any car, even one whose number was not read.
			if (string.IsNullOrEmpty(source.CarNumber))
				return true;

			if (string.IsNullOrEmpty(carEvent.Number))
				return false;

			// A pattern with * or ? is turned into a regular expression by RegExHelper and matched
			// ignoring case; otherwise the whole number must match, so "ab123" matches "AB123" but
			// not "AB1234".
			if (source.CarNumber.Contains("*") || source.CarNumber.Contains("?"))
				return Regex.IsMatch(carEvent.Number, RegExHelper.WildCardToRegular(source.CarNumber), RegexOptions.IgnoreCase);

			return string.Equals(source.CarNumber, carEvent.Number, StringComparison.OrdinalIgnoreCase);
		}

		private static bool IsWagonNumber(WagonNumberEvent wagonEvent, SoundNotificationSource source)
		{
			// An empty WagonNumber matches any wagon; otherwise the whole number must match,
			// ignoring case.
			if (string.IsNullOrEmpty(source.WagonNumber))
				return true;

			if (string.IsNullOrEmpty(wagonEvent.Number))
				return false;

			return string.Equals(source.WagonNumber, wagonEvent.Number, StringComparison.OrdinalIgnoreCase);
		}

		private static bool Matches(TextIntegrationEvent ev, SoundNotificationSource source)
		{
			if (string.IsNullOrEmpty(source.TextIntegrationText))
				return true;

			if (ev.Text is null)
				return false;

			// Substring match: a source text "gate" matches an event text "North GATE open".
			return ev.Text.IndexOf(source.TextIntegrationText, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		private static bool Matches(CodeRecognizedEvent ev, SoundNotificationSource source)
		{
			if (string.IsNullOrEmpty(source.CodeRecognizedText))
				return true;

			if (ev.Text is null)
				return false;

			// Unlike text integration, the whole recognized code must equal the source text,
			// ignoring case.
			return ev.Text.Equals(source.CodeRecognizedText, StringComparison.OrdinalIgnoreCase);
		}

		private SoundNotificationModel Deserialize()
		{
			// The factory supplies a new empty model for the storage call to use instead of stored
			// data.
			return SettingsStorage.Deserialize(SectionName, () => new SoundNotificationModel());
		}

		private void SettingsStorage_BeforeSave(object? sender, EventArgs args)
		{
			// Writes the live model into its section so each save carries the current sources.
			SettingsStorage.Serialize(SoundNotificationModel, SectionName);
		}

		private bool IsProfileActive(SoundNotificationSource source)
		{
			// Uses local time, and the lookup goes by the ScheduleID that OnDeserialized fills in
			// when it is empty.
			var now = DateTime.Now;
			var schedule = ScheduleOptions.FindSchedule(source.ScheduleID);
			return schedule.TimeProfiles.IsAnyOfProfilesActive(now);
		}

		private void OnProcessSource(SoundNotificationSource source)
		{
			if (!IsProfileActive(source))
				return;

			var soundName = source.SoundName;
			// A sound name that resolves to no file makes the notification silently skipped.
			var file = SoundManager.FindSound(soundName!);
			if (file is null)
				return;

			SoundPlayer.EnqueueToPlay(file);
		}

		public void Dispose()
		{
			// Handlers are detached before the wrapper stops listening, so no collection event can
			// rebuild a subscription during disposal.
			SettingsStorage.BeforeSave -= SettingsStorage_BeforeSave;

			_sourcesChangeNotificationWrapper.CollectionItemPropertyChanged -= SourceItem_PropertyChanged;
			_sourcesChangeNotificationWrapper.CollectionChanged -= Sources_CollectionChanged;
			_sourcesChangeNotificationWrapper.UnsubscribeFromAllEvents();

			CloseSubscription();
		}
	}
}
