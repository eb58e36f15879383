/*
 * Filters gesture-reaction events by one chosen reaction class, compared by runtime type. Reaction
 * itself is left out of serialization. OnSerializing stores the reaction's type name in
 * _reactionName, and OnDeserialized maps that name back to the matching shared instance in
 * KnownGestureReactionTypes.
 */
namespace TelreRex.AlarmMonitor.AlarmEvents
{
    using System.Linq;
    using System.Runtime.Serialization;
    using TelreRex.Client.SDK;
    using TelreRex.Client.SDK.Events;

    [DataContract(Namespace = "")]
    class AlarmMonitorGestureReactionEventType : AlarmMonitorAnalyticsEventType<GestureReactionEvent>
    {
        #region Data Members

        /// <summary>
        /// Persisted under the name "Reaction" and refreshed only by OnSerializing, so it can be
        /// stale while the object is in use.
        /// </summary>
        [DataMember(Name = "Reaction")]
        private string _reactionName;

        private GestureReactionClassType _reaction;

        #endregion

        #region Data Properties

        [IgnoreDataMember]
        public GestureReactionClassType Reaction
        {
            get => _reaction;
            set => SetProperty(ref _reaction, value, nameof(Reaction));
        }

        #endregion

        #region Life Circle

        public AlarmMonitorGestureReactionEventType()
        {
            // The default is the NoteReactionType entry; First throws InvalidOperationException if
            // the known list has none.
            Reaction = KnownGestureReactionTypes.GestureReactionEventsClasses.First(x => x.GetType() == typeof(NoteReactionType));
        }

        #endregion

        #region Methods

        public override bool Matches(MarkerEvent markerEvent)
        {
            if (markerEvent is not GestureReactionEvent gestureReaction)
                return false;

            // Choosing NoReactionType disables the filter, so no event matches.
            if (Reaction is NoReactionType)
                return false;

            return Reaction.GetType() == gestureReaction.Reaction.GetType();
        }

        [OnSerializing()]
        private void OnSerializing(StreamingContext context)
        {
            _reactionName = GestureReactionTypesConverter.ToObjectName(Reaction.GetType());
        }

        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            var reactionType = GestureReactionTypesConverter.ToObjectType(_reactionName);

            // Data-contract deserialization does not run constructors, so Reaction is only
            // restored here; a name whose type has no known instance makes First throw.
            Reaction = KnownGestureReactionTypes.GestureReactionEventsClasses.First(x => x.GetType() == reactionType);
        }

        #endregion
    }
}
