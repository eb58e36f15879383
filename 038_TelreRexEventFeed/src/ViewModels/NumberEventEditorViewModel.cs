/*
 * Shared editor state for number events. It copies the event's number and direction into bindable
 * properties, records when either of them changes, and gates Apply on that. Subclasses supply the
 * actual edit request and may override IsUnrecognizedEvent so unrecognized events can be saved
 * without changes.
 */
using Catel.Data;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.EventFeed.ViewModels
{
    public abstract class NumberEventEditorViewModel<TNumberEvent> : EditorViewModel<TNumberEvent, EditTextResult> where TNumberEvent : NumberEventViewModel
    {
        public static readonly PropertyData NumberProperty = RegisterProperty<NumberEventEditorViewModel<TNumberEvent>, string>(x => x.Number);
        public static readonly PropertyData SelectedDirectionProperty = RegisterProperty<NumberEventEditorViewModel<TNumberEvent>, MoveDirection>(x => x.SelectedDirection);

        protected NumberEventEditorViewModel(EditNumberParameter<TNumberEvent> editNumberParameter)
        {
            if (editNumberParameter is null)
            {
                throw new ArgumentNullException(nameof(editNumberParameter));
            }

            AnalyticsEvent = editNumberParameter.TextEvent;
            AvailableDirections = editNumberParameter.AvailableDirections;
            // Matches by runtime type rather than by instance, so the event's direction selects
            // the list entry of the same kind. It is null when none matches.
            SelectedDirection = AvailableDirections.FirstOrDefault(x => x.GetType() == AnalyticsEvent.Direction.GetType());
            Number = AnalyticsEvent.Number;
        }

        public MoveDirection SelectedDirection
        {
            get { return GetValue<MoveDirection>(SelectedDirectionProperty); }
            set { SetValue(SelectedDirectionProperty, value); }
        }

        public string Number
        {
            get { return GetValue<string>(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }

        protected TNumberEvent AnalyticsEvent { get; }

        public IReadOnlyList<MoveDirection> AvailableDirections { get; }

        /// <summary>
        /// For example, a recognized event with no edits gives false, and editing Number to A123
        /// gives true. Clearing Number gives false even after edits.
        /// </summary>
        protected override bool CanApply() => (IsUnrecognizedEvent() || IsChanged) && !string.IsNullOrEmpty(Number);
        protected override TNumberEvent GetParameter() => AnalyticsEvent;

        protected virtual bool IsUnrecognizedEvent() => false;

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Only these two properties count as changes; other properties, including those of
            // derived classes, do not set IsChanged.
            if (e.PropertyName == nameof(SelectedDirection))
            {
                SetChanged();
            }
            else if (e.PropertyName == nameof(Number))
            {
                SetChanged();
            }
        }
    }
}
