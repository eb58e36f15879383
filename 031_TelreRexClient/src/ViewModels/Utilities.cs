/*
 * Shared view-model helpers: a checkable wrapper with car and person group forms, an abstract
 * control that binds event settings to groups, and a mapping from handling states to display text.
 * GroupsControl works in two modes. UpdateGroupsAsync loads the available groups, wraps each in a
 * checkable element whose initial state comes from GroupsFunc, and pushes the whole selection back
 * through SetGroupsValue whenever an element changes. UpdateGroupAsync loads the same groups and
 * picks the single group that GroupFunc matches. Subclasses supply the loading and the reading and
 * writing of values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using JetBrains.Annotations;
namespace TelreRex.Client.ViewModels
{
    public class SelectableElement<T> : NotifyObject
    {
        private bool _isChecked;

        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }

        public T Element { get; set; }
    }

    public class SelectableCarGroup : SelectableElement<CarGroup>
    { }

    public class SelectablePersonGroup : SelectableElement<SDK.GroupList>
    { }

    public abstract class GroupsControl<TElement, TEvent> : NotifyObject
    {
        private IReadOnlyList<TElement> _availableElements = System.Array.Empty<TElement>();

        private IReadOnlyList<SelectableElement<TElement>> _selectableElements = System.Array.Empty<SelectableElement<TElement>>();

        public IReadOnlyList<TElement> AvailableElements
        {
            get => _availableElements;
            private set => SetProperty(ref _availableElements, value);
        }

        /// <summary>
        /// This count is recomputed on every read and raises no notification itself. The code calls
        /// OnPropertyChanged for it after the list is rebuilt and after each change.
        /// </summary>
        public int SelectedCount => SelectableElements.Count(x => x.IsChecked);

        public IReadOnlyList<SelectableElement<TElement>> SelectableElements
        {
            get => _selectableElements;
            private set => SetProperty(ref _selectableElements, value);
        }

        /// <summary>
        /// Holds the event last passed to UpdateGroupsAsync; the change handler writes the
        /// selection to it, and UpdateGroupAsync leaves it unchanged.
        /// </summary>
        private TEvent EventType { get; set; }

        public async Task UpdateGroupsAsync(TEvent eventType)
        {
            EventType = eventType;
            // ConfigureAwait(true) resumes on the captured context, so the setters and
            // subscriptions below run on the caller's context.
            await InitializeAvailableGroupsAsync(CancellationToken.None).ConfigureAwait(true);
            InitializeExcludeGroupsEvent(EventType);
        }

        public async Task UpdateGroupAsync(TEvent eventType)
        {
            await InitializeAvailableGroupsAsync(CancellationToken.None).ConfigureAwait(true);
            InitializeGroupEvent(eventType);
        }

        /// <summary>
        /// Toggles through the IsChecked setter, so a subscribed control sees the change and writes
        /// the selection.
        /// </summary>
        public static void SelectGroup(SelectableElement<TElement> selectableElement)
        {
            selectableElement.IsChecked = !selectableElement.IsChecked;
        }

        private void InitializeGroupEvent(TEvent eventType)
        {
            // If an available group matches, it becomes the event's value. Otherwise the event's
            // current value, if any, is appended to a new copy of the available list so it can
            // still be displayed.
            TElement element = AvailableElements.FirstOrDefault(x => GroupFunc(x, eventType));
            if (element != null)
            {
                SetGroupValue(eventType, element);
                return;
            }

            TElement elementValue = GetGroupValue(eventType);
            if (elementValue != null)
            {
                AvailableElements = AvailableElements.Append(elementValue).ToArray();
            }
        }

        private async Task InitializeAvailableGroupsAsync(CancellationToken cancellationToken)
        {
            IReadOnlyList<TElement> elements = await GetGroupsAsync(cancellationToken).ConfigureAwait(true);
            AvailableElements = elements;
        }

        private void InitializeExcludeGroupsEvent(TEvent excludeGroupsEventType)
        {
            // Handlers are detached from the old elements first, so those elements can no longer
            // write to EventType once they are replaced.
            Unsubscribe();

            IEnumerable<SelectableElement<TElement>> selectableGroups = CreateSelectableGroups(excludeGroupsEventType);
            // ToArray runs the lazy Select once. Without it, each enumeration would create fresh
            // elements, and the stored elements would not be the subscribed ones.
            SelectableElements = selectableGroups.ToArray();

            OnPropertyChanged(nameof(SelectedCount));

            Subscribe();
        }

        private IEnumerable<SelectableElement<TElement>> CreateSelectableGroups(TEvent deviceEventType)
        {
            return AvailableElements.Select(group => new SelectableElement<TElement>
                                                     {
                                                         Element = group,
                                                         IsChecked = GroupsFunc(group, deviceEventType),
                                                     });
        }

        private void Unsubscribe()
        {
            foreach (SelectableElement<TElement> selectableGroup in SelectableElements)
            {
                selectableGroup.PropertyChanged -= ExcludeGroupsEvent_PropertyChanged;
            }
        }

        private void Subscribe()
        {
            foreach (SelectableElement<TElement> selectableGroup in SelectableElements)
            {
                selectableGroup.PropertyChanged += ExcludeGroupsEvent_PropertyChanged;
            }
        }

        /// <summary>
        /// Any property change on any element rewrites the full selection, not just the changed
        /// item.
        /// </summary>
        private void ExcludeGroupsEvent_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SetGroupsValue(EventType, SelectableElements);
            OnPropertyChanged(nameof(SelectedCount));
        }

        protected abstract bool GroupsFunc(TElement element, TEvent ev);
        protected abstract bool GroupFunc(TElement element, TEvent ev);

        protected abstract Task<IReadOnlyList<TElement>> GetGroupsAsync(CancellationToken cancellationToken);

        protected abstract void SetGroupsValue(TEvent deviceEventType, IReadOnlyList<SelectableElement<TElement>> selectableElements);
        protected abstract void SetGroupValue(TEvent eventType, TElement value);
        protected abstract TElement GetGroupValue(TEvent eventType);
    }
    public static class StateDescriptionHelper
    {
        /// <summary>
        /// Возвращает описание StateOfAcceptEvent
        /// </summary>
        public static string GetCommentForState(StateOfAcceptEvent state, string comment )
        {
            // Processing passes the caller's comment through unchanged, even when it is null. New
            // and any unlisted state fall through to "No Comment".
            switch (state)
            {
                case StateOfAcceptEvent.Captured:
                    return "Взято в обработку";
                case StateOfAcceptEvent.MarkedDouble:
                    return "Помечено как 'Дублирующее'";
                case StateOfAcceptEvent.MarkedFalse:
                    return "Отклонено";
                case StateOfAcceptEvent.Processing:
                    return comment;
                case StateOfAcceptEvent.Handled:
                    return "Помечено как 'Обработанное'";
                case StateOfAcceptEvent.Released:
                    return "Возвращено в необработанные";
                case StateOfAcceptEvent.Escalated:
                    return "Передано на уровень выше";
                case StateOfAcceptEvent.Expired:
                    return "Время обработки истекло";
                case StateOfAcceptEvent.New:
                default:
                    return "No Comment";
            }
        }
    }
}
