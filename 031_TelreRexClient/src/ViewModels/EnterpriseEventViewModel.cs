using System;
using System.Collections.ObjectModel;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared.EventsHandling;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// An analytics event that the enterprise server hands out for handling: its handling ID,
    /// severity and escalation time, its handling state with the operator who set it, the history
    /// of its states and the to-do list of its handling.
    /// </summary>
    public class EnterpriseEventViewModel : AnalyticsEventViewModel
    {
        private StateOfAcceptEvent _state = StateOfAcceptEvent.New;
        private string _operatorName = string.Empty;
        private bool _isExpired;
        private ToDoListEventHandling _toDoList;

        public EnterpriseEventViewModel(AnalyticsEvent @event, MeasurementUnitsSettings unitsSettings, HandlingEventId id,
            HandlingEventSeverity severity, TimeSpan escalateTime)
            : base(@event, unitsSettings)
        {
            Id = id;
            Severity = severity;
            EscalateTime = escalateTime;
        }

        public HandlingEventId Id { get; }

        public HandlingEventSeverity Severity { get; }

        /// <summary>
        /// How long the event may wait for handling before it goes to the next level.
        /// </summary>
        public TimeSpan EscalateTime { get; }

        public StateOfAcceptEvent State
        {
            get => _state;
            private set => SetProperty(ref _state, value);
        }

        public string OperatorName
        {
            get => _operatorName;
            private set => SetProperty(ref _operatorName, value);
        }

        public bool IsExpired
        {
            get => _isExpired;
            private set => SetProperty(ref _isExpired, value);
        }

        public ToDoListEventHandling ToDoList
        {
            get => _toDoList;
            private set => SetProperty(ref _toDoList, value);
        }

        /// <summary>
        /// The handling steps of the event, oldest first.
        /// </summary>
        public ObservableCollection<AcceptEventHistoryAction> History { get; } = new();

        public void ChangeState(StateOfAcceptEvent state, string operatorName)
        {
            State = state;
            OperatorName = operatorName ?? string.Empty;
        }

        /// <summary>
        /// Adds the history entry of a handling-hub notification; kinds without one are skipped.
        /// </summary>
        public void SetHistory(TelreRex.Enterprise.SDK.API.EventsHandlingHub.EventNotification notification)
        {
            var action = notification.ToHistoryAction();
            if (action != null) History.Add(action);
        }

        public void Expired(bool isExpired)
        {
            IsExpired = isExpired;
        }

        public void SetToDoList(ToDoListEventHandling toDoList)
        {
            ToDoList = toDoList;
        }

        /// <summary>
        /// Lets go of the decoded pictures once the event has left the lists.
        /// </summary>
        public void Clear()
        {
            Picture = null;
            ExtraPicture = null;
            History.Clear();
        }

        public override void Accept(IEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
