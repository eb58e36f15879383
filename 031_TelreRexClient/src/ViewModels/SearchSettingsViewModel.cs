/*
 * Base for search settings view models: maps the start time, end time and valid calendar intervals
 * onto the input data provider model and keeps the archive date range the calendar may offer. When
 * the provider signals that dates are loaded, the subclass's UpdateValidDates chooses servers and
 * calls FilterDates, which asks the provider for their range, publishes the subclass's ActualDates
 * as the only valid interval and revalidates. Archive access changes also trigger validation.
 * Subscriptions made in InitializeAsync are removed in CloseAsync, together with disposal of
 * Lifetime.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.Helpers;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.SDK.Reports;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels
{
    public abstract class SearchSettingsViewModel : ViewModelBase
    {
        protected SearchSettingsViewModel(IEventsSearchInputDataProvider inputDataProvider)
        {
            InputDataProvider = inputDataProvider ?? throw new ArgumentNullException(nameof(inputDataProvider));
            // Until FilterDates runs, the archive range spans from DateTime.MinValue to the
            // current date taken when the object was created.
            VideoArchiveDates = EverythingInterval;
        }

        /// <summary>
        /// Marking the provider as the model lets the ViewModelToModel properties below read and
        /// write its members of the same name.
        /// </summary>
        [Model]
        public IEventsSearchInputDataProvider InputDataProvider
        {
            get { return GetValue<IEventsSearchInputDataProvider>(InputDataProviderProperty); }
            set { SetValue(InputDataProviderProperty, value); }
        }

        [ViewModelToModel(nameof(InputDataProvider), nameof(StartTime))]
        public DateTime StartTime
        {
            get { return GetValue<DateTime>(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        [ViewModelToModel(nameof(InputDataProvider), nameof(EndTime))]
        public DateTime EndTime
        {
            get { return GetValue<DateTime>(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        /// <summary>
        /// Values pass through CalendarIntervalConverter on their way between the provider and this
        /// view model; the setter is private, so only FilterDates assigns them.
        /// </summary>
        [ViewModelToModel(nameof(InputDataProvider), nameof(CalendarValidIntervals), ConverterType = typeof(CalendarIntervalConverter))]
        public IReadOnlyList<CalendarDateRange> CalendarValidIntervals
        {
            get { return GetValue<IReadOnlyList<CalendarDateRange>>(CalendarValidIntervalsProperty); }
            private set { SetValue(CalendarValidIntervalsProperty, value); }
        }

        protected static DateTime MinDate => DateTime.MinValue;
        /// <summary>
        /// Date of Now is midnight of today, so the upper bound covers whole days up to today.
        /// </summary>
        protected static DateTime MaxDate => DateTime.Now.Date;

        protected CalendarDateRange VideoArchiveDates { get; private set; }

        /// <summary>
        /// Disposed in CloseAsync, so whatever a subclass ties to it ends with the view model.
        /// </summary>
        protected readonly Lifetime Lifetime = new Lifetime();

        /// <summary>
        /// Initialized once per instance, so the upper bound stays at the day the view model was
        /// created.
        /// </summary>
        protected CalendarDateRange EverythingInterval { get; } = new CalendarDateRange(MinDate, MaxDate);

        protected abstract void UpdateValidDates();

        public static readonly PropertyData InputDataProviderProperty = RegisterProperty<SearchSettingsViewModel, IEventsSearchInputDataProvider>(
            x => x.InputDataProvider);

        /// <summary>
        /// The start time defaults to the beginning of the current day and the end time to the
        /// current moment.
        /// </summary>
        public static readonly PropertyData StartTimeProperty = RegisterProperty<SearchSettingsViewModel, DateTime>(
            x => x.StartTime, () => DateTime.Today);

        public static readonly PropertyData EndTimeProperty = RegisterProperty<SearchSettingsViewModel, DateTime>(
            x => x.EndTime, () => DateTime.Now);

        public static readonly PropertyData CalendarValidIntervalsProperty =
            RegisterProperty<SearchSettingsViewModel, IReadOnlyList<CalendarDateRange>>(x => x.CalendarValidIntervals);

        protected abstract CalendarDateRange ActualDates { get; }

        #region overrides

        protected override System.Threading.Tasks.Task InitializeAsync()
        {
            InputDataProvider.AvailableDatesLoaded += DatesLoaded;
            InputDataProvider.ServerArchiveAccessChanged += InputDataProviderOnServerArchiveAccessChanged;

            return base.InitializeAsync();
        }

        private void InputDataProviderOnServerArchiveAccessChanged(object sender, SDK.IServer e)
        {
            Validate(true);
        }

        /// <summary>
        /// The provider's CalendarRange is copied into a CalendarDateRange for the calendar;
        /// publishing ActualDates rather than the new range lets subclasses choose which range is
        /// shown.
        /// </summary>
        protected void FilterDates(IReadOnlyList<Marker> servers)
        {
            CalendarRange range = InputDataProvider.GetDateRange(servers);
            VideoArchiveDates = new CalendarDateRange(range.Start, range.End);

            CalendarValidIntervals = new[] {ActualDates};
            Validate(true);
        }

        /// <summary>
        /// Delegates to the subclass, which decides which servers the new dates apply to.
        /// </summary>
        private void DatesLoaded(object sender, EventArgs e)
        {
            UpdateValidDates();
        }

        protected override System.Threading.Tasks.Task CloseAsync()
        {
            InputDataProvider.AvailableDatesLoaded -= DatesLoaded;
            InputDataProvider.ServerArchiveAccessChanged -= InputDataProviderOnServerArchiveAccessChanged;
            Lifetime.Dispose();
            return base.CloseAsync();
        }
        #endregion
    }
}
