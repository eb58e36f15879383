/*
 * Shows the cars currently parked by loading all active parking events and filtering them by the
 * checked parking groups. Unlike the history search, it runs a search as soon as it is
 * initialized. It exports through NowInParkingEventsExport under its own report name.
 */
using TelreRex.Client;
using TelreRex.Client.Localization;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.Models.BackgroundTaskService;
using TelreRex.Client.SDK;
using ParkingAssistant = TelreRex.Client.SDK.ParkingAssistant;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.Common;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ViewModelFactory = Catel.MVVM.IViewModelFactory;

namespace TelreRex.EventFeed.ViewModels;

public class NowInParkingViewModel : ParkingSearchViewModel
{
    protected override string ReportName { get; } = Global.Language.NowInParking;

    public NowInParkingViewModel(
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

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync().ConfigureAwait(true);
        // Searching right after base initialization fills the list without user action;
        // ConfigureAwait(true) keeps both continuations on the captured context.
        await SearchEventsAsync().ConfigureAwait(true);
    }

    protected override bool ParkingFilter(ParkingViewModel parkingEvent)
    {
        // An event is kept when any checked group matches it, so with no group checked every event
        // is filtered out.
        return SelectedParkingGroups.Where(x => x.IsChecked).Any(x => x.Matches(parkingEvent));
    }

    protected override IEventsExport CreateEventsExport(IReadOnlyList<ParkingViewModel> events)
    {
        return new NowInParkingEventsExport(events);
    }

    protected override Task<IReadOnlyList<ParkingEvent>> LoadEventsAsync(IParkingService parkingService, System.Threading.CancellationToken cancellationToken)
    {
        // No group filter is passed here; the request covers all active parking.
        return ParkingAssistant.GetAllActiveParkingAsync(parkingService, cancellationToken);
    }
}
