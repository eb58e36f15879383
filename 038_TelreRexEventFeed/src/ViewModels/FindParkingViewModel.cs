/*
 * Searches parking history for a plate, within a time window and the checked parking groups, on
 * top of the shared ParkingSearchViewModel behaviour. LoadEventsAsync builds a fresh
 * FindParkingEventsRequest from the current filter properties on each call and passes it to
 * ParkingAssistant.FindAsync. A filter edit therefore takes effect on the next search. Results are
 * exported through ParkingEventsExport under the parking report name.
 */
using Catel.Data;
using TelreRex.Client;
using TelreRex.Client.Localization;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.Models.BackgroundTaskService;
using TelreRex.Client.SDK;
using ParkingAssistant = TelreRex.Client.SDK.ParkingAssistant;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ViewModelFactory = Catel.MVVM.IViewModelFactory;

namespace TelreRex.EventFeed.ViewModels;

public class FindParkingViewModel : ParkingSearchViewModel
{
    /// <summary>
    /// The window defaults to midnight today through the current time; either end can be cleared to
    /// null.
    /// </summary>
    public static readonly PropertyData StartTimeProperty = RegisterProperty<FindParkingViewModel, DateTime?>(
        x => x.StartTime,
        () => { return (DateTime?)DateTime.Today; });
        
    public static readonly PropertyData EndTimeProperty = RegisterProperty<FindParkingViewModel, DateTime?>(
        x => x.EndTime,
        () => { return (DateTime?)DateTime.Now; });

    /// <summary>
    /// Starts as an empty string rather than null, so by default the request never carries a null
    /// plate.
    /// </summary>
    public static readonly PropertyData FindNumberProperty = RegisterProperty<FindParkingViewModel, string>(
        x => x.FindNumber,
        string.Empty);

    public DateTime? StartTime
    {
        get => GetValue<DateTime?>(StartTimeProperty);
        set => SetValue(StartTimeProperty, value);
    }

    public DateTime? EndTime
    {
        get => GetValue<DateTime?>(EndTimeProperty);
        set => SetValue(EndTimeProperty, value);
    }

    public string FindNumber
    {
        get => GetValue<string>(FindNumberProperty);
        set => SetValue(FindNumberProperty, value);
    }

    protected override string ReportName { get; } = Global.Language.ParkingReport;

    /// <summary>
    /// Dependencies go straight to the base, with the event feed moved to the last base argument.
    /// </summary>
    public FindParkingViewModel(
        IEventFeed carEventFeed,
        ICarRecognitionService carRecognitionService,
        IParkingService parkingService,
        IAnalyticsEventsFactory analyticsEventsFactory,
        ViewModelFactory viewModelFactory,
        IAppOptions appOptions,
        BackgroundTaskService backgroundTaskService,
        ExportReportService exportReportService)
        : base(
        carRecognitionService,
        parkingService,
        analyticsEventsFactory,
        viewModelFactory,
        appOptions,
        backgroundTaskService,
        exportReportService,
        carEventFeed)
    {
    }

    protected override IEventsExport CreateEventsExport(IReadOnlyList<ParkingViewModel> events)
    {
        return new ParkingEventsExport(events);
    }

    private FindParkingEventsRequest CreateFindRequest()
    {
        var request = new FindParkingEventsRequest();

        // The list always has exactly one entry, even when FindNumber is empty.
        request.Numbers = new List<string>() { FindNumber };
        // Country is passed as its Alpha2Name, or null when Country is null.
        request.Country = Country?.Alpha2Name;
        request.StartTime = StartTime;
        request.EndTime = EndTime;
        // Only checked groups are sent; with none checked, the list is empty.
        request.Parkings = SelectedParkingGroups
            .Where(x => x.IsChecked)
            .Select(x => x.Parking.GetID())
            .ToList();

        request.OrderByDescending = true;
        return request;
    }

    protected override Task<IReadOnlyList<ParkingEvent>> LoadEventsAsync(IParkingService parkingService, CancellationToken cancellationToken)
    {
        var req = CreateFindRequest();
        return ParkingAssistant.FindAsync(parkingService, req, cancellationToken);
    }
}
