/*
 * Keeps a sorted, filterable view over a collection of log events and offers commands to clear it
 * or export it as a CSV report. The constructor wires four text filters to one combined filter
 * predicate, and every change to a filter's text or active flag schedules a refresh of the view
 * through a delayed action instead of refreshing at once. The refresh is dispatched to the UI
 * thread. Export availability follows a shared security command tag, so its change event is
 * re-raised as a property change for the view. CloseAsync detaches every handler attached in the
 * constructor and clears the events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Catel.Data;
using Catel.MVVM;
using Catel.Services;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK;
using TelreRex.Client.Services;

namespace TelreRex.Client.ViewModels
{
    public class LogEventsListViewModel : ViewModelBase, IEventsListViewModel<LogMessageData>
    {
        public LogEventsListViewModel(LogEventsCollection events, IDispatcherService dispatcherService,
            ExportReportService exportReportService)
        {
            Events = events ?? throw new ArgumentNullException(nameof(events));
            DispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
            ExportReportService = exportReportService ?? throw new ArgumentNullException((nameof(exportReportService)));

            // GetDefaultView returns the WPF default view shared by every binding to the same
            // collection, so the sort and filter set here apply to all of them.
            LogEventsListView = (CollectionView)CollectionViewSource.GetDefaultView(Events);
            // The sort is by property name, so it only works while LogMessageData keeps a property
            // named Timestamp.
            LogEventsListView.SortDescriptions.Add(new SortDescription("Timestamp", ListSortDirection.Ascending));

            // The filter is set before the FilteredMessage objects exist; FilterAll reads them
            // only when the view evaluates items, which is expected after construction.
            LogEventsListView.Filter = FilterAll;

            FilterDescription = new FilteredMessage();
            FilterSource = new FilteredMessage();
            FilterHost = new FilteredMessage();
            FilterUserName = new FilteredMessage();

            FilterDescription.PropertyChanged += FilterOnPropertyChanged;
            FilterSource.PropertyChanged += FilterOnPropertyChanged;
            FilterHost.PropertyChanged += FilterOnPropertyChanged;
            FilterUserName.PropertyChanged += FilterOnPropertyChanged;

            // Filter edits go through this action, built with a 400 ms interval, rather than
            // calling RefreshListView directly.
            _delayedAction = new DelayedAction(RefreshListView, TimeSpan.FromMilliseconds(400));

            ClearAllEventsCommand = new Command(ClearAllEvents, CanClearAllEvents);
            SaveEventsCommand = new Command(SaveEvents, canExecute: null,
                tag: SecurityCommandsTags.ExportReportCommandTag);

            // IsEnabledExport is computed from the command and has no setter, so it must be raised
            // explicitly here and again in the tag's change handler.
            RaisePropertyChanged(nameof(IsEnabledExport));
            // The tag is reached through a type name and outlives this view model, so CloseAsync
            // must remove this handler or the tag keeps the view model referenced.
            SecurityCommandsTags.ExportReportCommandTag.CanExecuteChanged += ExportReportCommandTag_CanExecuteChanged;
        }

        /// <summary>
        /// Re-raises the command's state and the dependent IsEnabledExport property together, so
        /// buttons bound to either stay in step.
        /// </summary>
        private void ExportReportCommandTag_CanExecuteChanged(object sender, EventArgs e)
        {
            SaveEventsCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(IsEnabledExport));
        }

        /// <summary>
        /// Экспортируемые события.
        /// </summary>
        public EventsCollection<LogMessageData> Events { get; }

        /// <summary>
        /// Все события (в том числе не отображаемые, согласно фильтру).
        /// </summary>
        public int TotalEvents { get; set; }


        public FilteredMessage FilterDescription { get; }
        public FilteredMessage FilterSource { get; }
        public FilteredMessage FilterUserName { get; }
        public FilteredMessage FilterHost { get; }

        /// <summary>
        /// Сервис диспетчер.
        /// </summary>
        private IDispatcherService DispatcherService { get; }


        /// <summary>
        /// Основной вид для отображения списка записей (фильтры, сортировка).
        /// </summary>
        public CollectionView LogEventsListView { get; }

        /// <summary>
        /// Значение того, была ли расширена ячейка события, когда Отчет об тревожных событиях отображался.
        /// </summary>
        public bool IsEventListCellExpanded
        {
            get => GetValue<bool>(IsEventListCellExpandedProperty);
            set => SetValue(IsEventListCellExpandedProperty, value);
        }

        /// <summary>
        /// The property metadata for the IsEventListCellExpanded property.
        /// </summary>
        public static readonly PropertyData IsEventListCellExpandedProperty = RegisterProperty<AnalyticsEventsListViewModel, bool>(
            x => x.IsEventListCellExpanded);

        /// <summary>
        /// Значение, указывающее, что команда сохранения событий может быть выполнена.
        /// </summary>
        public bool IsEnabledExport => SaveEventsCommand.CanExecute();

        /// <summary>
        /// Сервис экспорта отчета.
        /// </summary>
        private ExportReportService ExportReportService { get; }


        /// <summary>
        /// Команда воспроизведения архивной записи
        /// </summary>
        public Command<LogMessageData> PlayArchiveCommand { get; set; }

        /// <summary>
        /// Команда расширения ячейки события.
        /// </summary>
        public Command ExpandEventListCellCommand { get; set; }

        /// <summary>
        /// Команда очистки всего списка событий.
        /// </summary>
        public Command ClearAllEventsCommand { get; }

        /// <summary>
        /// Команда сохранения всех событий.
        /// </summary>
        public Command SaveEventsCommand { get; }

        #region Overrides of ViewModelBase

        /// <summary>
        /// Handlers are removed before _delayedAction is disposed, so a late filter change cannot
        /// call into a disposed action.
        /// </summary>
        protected override Task CloseAsync()
        {
            SecurityCommandsTags.ExportReportCommandTag.CanExecuteChanged -= ExportReportCommandTag_CanExecuteChanged;
            Events.ClearEvents();

            FilterDescription.PropertyChanged -= FilterOnPropertyChanged;
            FilterSource.PropertyChanged -= FilterOnPropertyChanged;
            FilterHost.PropertyChanged -= FilterOnPropertyChanged;
            FilterUserName.PropertyChanged -= FilterOnPropertyChanged;
            _delayedAction.Dispose();

            return base.CloseAsync();
        }

        #endregion

        /// <summary>
        /// Builds CSV report properties with the localized log report title and gives the export a
        /// callback that yields the events, leaving the saving itself to ExportReportService.
        /// </summary>
        private void SaveEvents()
        {
            var exportProps = new CsvReportProperties(Localization.Global.Language.LogEventsReport);
            LogEventsExport logEventsExport = new LogEventsExport(GetAllEventsDataAsync);
            ExportReportService.SaveReport(exportProps, logEventsExport);
        }

        /// <summary>
        /// Returns the whole Events collection, not the filtered and sorted view, so exported rows
        /// ignore the active filters; the task is already completed and the token is not consulted.
        /// </summary>
        private Task<IReadOnlyList<LogMessageData>> GetAllEventsDataAsync(CancellationToken arg)
        {
            return Task.FromResult<IReadOnlyList<LogMessageData>>(Events);
        }

        private bool CanClearAllEvents()
        {
            return Events.Count > 0;
        }

        private void ClearAllEvents()
        {
            Events.ClearEvents();
        }

        /// <summary>
        /// BeginInvokeIfRequired is used because the CollectionView must be refreshed on the thread
        /// that owns it, while the delayed action may fire elsewhere.
        /// </summary>
        private void RefreshListView()
        {
            DispatcherService.BeginInvokeIfRequired(() => LogEventsListView.Refresh());
        }

        /// <summary>
        /// Only Text and IsActive affect the predicates, so other property changes on a filter do
        /// not schedule a refresh.
        /// </summary>
        private void FilterOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FilteredMessage.Text) || e.PropertyName == nameof(FilteredMessage.IsActive))
            {
                _delayedAction.Invoke();
            }
        }

        private readonly DelayedAction _delayedAction;

        /// <summary>
        /// A filter with empty text or cleared IsActive passes every item; otherwise the item must
        /// be a LogMessageData whose field is not null and contains the text under
        /// ContainsIgnoreCase. Example: text "adm", active, UserName "Admin" passes; UserName null
        /// is hidden.
        /// </summary>
        private bool FilteringUserName(object o)
        {
            string filterText = FilterUserName.Text;
            if (string.IsNullOrEmpty(filterText) || !FilterUserName.IsActive)
                return true;
            var message = o as LogMessageData;
            if (message != null && message.UserName != null && message.UserName.ContainsIgnoreCase(filterText))
                return true;
            return false;
        }

        /// <summary>
        /// Same rule as FilteringUserName, applied to Host; an active filter hides events whose
        /// Host is null.
        /// </summary>
        private bool FilteringHost(object o)
        {
            string filterText = FilterHost.Text;
            if (string.IsNullOrEmpty(filterText) || !FilterHost.IsActive)
                return true;
            var message = o as LogMessageData;
            if (message != null && message.Host != null && message.Host.ContainsIgnoreCase(filterText))
                return true;
            return false;
        }

        /// <summary>
        /// Same rule as FilteringUserName, applied to Description.
        /// </summary>
        private bool FilteringDescription(object o)
        {
            string filterText = FilterDescription.Text;
            if (string.IsNullOrEmpty(filterText) || !FilterDescription.IsActive)
                return true;
            var message = o as LogMessageData;
            if (message != null && message.Description != null && message.Description.ContainsIgnoreCase(filterText))
                return true;
            return false;
        }

        /// <summary>
        /// Same rule as FilteringUserName, applied to SourceName rather than Source, which is a
        /// Marker.
        /// </summary>
        private bool FilteringSource(object o)
        {
            string filterText = FilterSource.Text;
            if (string.IsNullOrEmpty(filterText) || !FilterSource.IsActive)
                return true;
            var message = o as LogMessageData;
            if (message != null && message.SourceName != null && message.SourceName.ContainsIgnoreCase(filterText))
                return true;
            return false;
        }


        /// <summary>
        /// An item is shown only if it is a LogMessageData and passes all four field filters; the
        /// &amp;&amp; chain stops at the first failing filter. Anything else in the collection is
        /// always hidden.
        /// </summary>
        private bool FilterAll(object o)
        {
            if (o is LogMessageData message &&
                FilteringUserName(o) && FilteringHost(o) && FilteringDescription(o) && FilteringSource(o))
                return true;

            return false;
        }
    }


}
