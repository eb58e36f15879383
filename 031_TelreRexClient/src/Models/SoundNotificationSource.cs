/*
 * A serializable, change-notifying description of one sound notification rule: which marker and
 * event type it reacts to, optional person, car, wagon, text, code, gesture or pose criteria, the
 * sound to play and the schedule that gates it. The runtime EventType is not stored; it is derived
 * from the persisted EventTypeID after deserialization and whenever EventTypeID changes, and
 * EventTypeID is recomputed from EventType before serialization. Properties raise change
 * notifications through SetProperty, which SoundNotificationService watches to rebuild its
 * subscription when the marker or event type changes.
 */
using TelreRex.Client.SDK;
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace TelreRex.Client.Models
{
	/// <summary>
	/// The empty namespace fixes the serialized element names to the DataMember names below,
	/// independent of the CLR namespace.
	/// </summary>
	[DataContract(Namespace = "")]
	public class SoundNotificationSource : NotifyObject
	{
		[DataMember(Name = "SourceMarker")]
		private Marker? _sourceMarker;

		[DataMember(Name = "EventTypeID")]
		private Guid _eventTypeID;

		[DataMember(Name = "SavedName")]
		private string? _savedName;

		[DataMember(Name = "IsPinSource")]
		private bool _isPinSource;

		[DataMember(Name = "SoundName")]
		private string? _soundName;

		[DataMember(Name = "ScheduleID")]
		private string? _scheduleID;

		[DataMember(Name = "EventTypeDescriptionName")]
		public string? _eventTypeDescriptionName;

		[DataMember(Name = "ReactionName")]
		public string? _reactionName;

		[DataMember(Name = "PoseName")]
		public string? _poseName;

		/// <summary>
		/// Not persisted; rebuilt from _eventTypeID by OnDeserialized and OnPropertyChanged.
		/// </summary>
		[IgnoreDataMember]
		private Type? _eventType;

		[DataMember(Name = "GroupList")]
		private GroupList? _groupList;

		/// <summary>
		/// Non-null together with a null GroupList ID turns this into an exclude-groups source for
		/// face events.
		/// </summary>
		[DataMember(Name = "PersonGroups")]
		private ObservableCollection<GroupList>? _personGroups;

		/// <summary>
		/// Non-null together with a null CarGroup ID turns this into an exclude-groups source for
		/// car events.
		/// </summary>
		[DataMember(Name = "CarGroups")]
		private ObservableCollection<CarGroup>? _carGroups;

		[DataMember(Name = "CarGroup")]
		private CarGroup? _carGroup;

		[DataMember(Name = "CarNumber")]
		private string? _carNumber;

		[DataMember(Name = "WagonNumber")]
		private string? _wagonNumber;

		[DataMember(Name = "TextIntegrationText")]
		private string? _textIntegrationText;

		[DataMember(Name = "CodeRecognizedText")]
		private string? _codeRecognizedText;

		/// <summary>
		/// A change here makes SoundNotificationService rebuild its event subscription.
		/// </summary>
		public Marker? SourceMarker
		{
			get => _sourceMarker;
			set => SetProperty(ref _sourceMarker, value);
		}

		public Guid EventTypeID
		{
			get => _eventTypeID;
			set => SetProperty(ref _eventTypeID, value);
		}

		public string? EventTypeDescriptionName
		{
			get => _eventTypeDescriptionName;
			set => SetProperty(ref _eventTypeDescriptionName, value);
		}

		public string? SavedName
		{
			get => _savedName;
			set => SetProperty(ref _savedName, value);
		}

		public bool IsPinSource
		{
			get => _isPinSource;
			set => SetProperty(ref _isPinSource, value);
		}

		public string? SoundName
		{
			get => _soundName;
			set => SetProperty(ref _soundName, value);
		}

		/// <summary>
		/// Only settable from inside, so it always corresponds to EventTypeID through the helper
		/// lookups.
		/// </summary>
		public Type? EventType
		{
			get => _eventType;
			private set => SetProperty(ref _eventType, value);
		}

		public string? ScheduleID
		{
			get => _scheduleID;
			set => SetProperty(ref _scheduleID, value);
		}

		public GroupList? GroupList
		{
			get => _groupList; 
			set => SetProperty(ref _groupList, value);
		}

		public ObservableCollection<GroupList>? PersonGroups
		{
			get => _personGroups;
			set => SetProperty(ref _personGroups, value);
		}

		public ObservableCollection<CarGroup>? CarGroups
		{
			get => _carGroups;
			set => SetProperty(ref _carGroups, value);
		}

		public CarGroup? CarGroup
		{
			get => _carGroup;
			set => SetProperty(ref _carGroup, value);
		}

		public string? CarNumber
		{
			get => _carNumber; 
			set => SetProperty(ref _carNumber, value);
		}

		public string? WagonNumber
		{
			get => _wagonNumber;
			set => SetProperty(ref _wagonNumber, value);
		}

		public string? TextIntegrationText
		{
			get => _textIntegrationText;
			set => SetProperty(ref _textIntegrationText, value);
		}

		public string? CodeRecognizedText
		{
			get => _codeRecognizedText;
			set => SetProperty(ref _codeRecognizedText, value);
		}

		public string? ReactionName
		{
			get => _reactionName;
			set => SetProperty(ref _reactionName, value);
		}

		public string? PoseName
		{
			get => _poseName;
			set => SetProperty(ref _poseName, value);
		}

		public SoundNotificationSource(Marker marker)
		{
			SourceMarker = marker;
		}

		public SoundNotificationSource()
		{
		}

		/// <summary>
		/// Shallow copy: the PersonGroups and CarGroups collections and the group objects are
		/// shared with the original. EventType is not listed; it can only be set through the
		/// EventTypeID handling in OnPropertyChanged.
		/// </summary>
		public SoundNotificationSource Clone() =>
			new SoundNotificationSource
			{
				EventTypeID = EventTypeID,
				EventTypeDescriptionName = EventTypeDescriptionName,
				SourceMarker = SourceMarker,
				SavedName = SavedName,
				IsPinSource = IsPinSource,
				SoundName = SoundName,
				ScheduleID = ScheduleID,
				GroupList = GroupList,
				PersonGroups = PersonGroups,
				CarGroup = CarGroup,
				CarGroups = CarGroups,
				CarNumber = CarNumber,
				WagonNumber = WagonNumber,
				TextIntegrationText = TextIntegrationText,
				CodeRecognizedText = CodeRecognizedText,
				ReactionName = ReactionName,
				PoseName = PoseName
			};

		protected override void OnPropertyChanged(string? propertyName)
		{
			base.OnPropertyChanged(propertyName);

			// Keeps the runtime type in step with the ID, which in turn raises an EventType change
			// that the service reacts to.
			if (propertyName == nameof(EventTypeID))
			{
				EventType = SoundNotificationHelper.GetEventType(EventTypeID);
			}
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext streamingContext)
		{
			EventType = SoundNotificationHelper.GetEventType(EventTypeID);

			// Sources saved without a schedule get the empty Guid in "N" format, so later schedule
			// lookups always receive a non-blank ID.
			if (string.IsNullOrWhiteSpace(ScheduleID))
			{
				ScheduleID = Guid.Empty.ToString("N");
			}
		}

		[OnSerializing]
		private void OnSerializing(StreamingContext streamingContext)
		{
			// Refreshes the stored ID from the runtime type just before writing; a null EventType
			// is saved as Guid.Empty.
			EventTypeID = EventType is null ? Guid.Empty : SoundNotificationHelper.GetEventTypeID(EventType);
		}
	}
}
