/*
 * Closes every open ticket across a fixed set of parking groups at one chosen time. GetParameter
 * packs all group IDs and Timestamp into one request. ModifyCoreAsync sends that same request to
 * each distinct server behind the groups, runs the calls concurrently and merges the returned
 * events into one list.
 */
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.EventFeed.ViewModels;
public class DropCarsParkingEditorViewModel : EditorViewModel<CloseAllParkingRequest, IReadOnlyList<ParkingEvent>>
{
    public static readonly PropertyData TimestampProperty = RegisterProperty<DropCarsParkingEditorViewModel, DateTime>(
        x => x.Timestamp,
        () => { return DateTime.Now; });

    public DateTime Timestamp
    {
        get => GetValue<DateTime>(TimestampProperty);

        set => SetValue(TimestampProperty, value);
    }

    private IReadOnlyList<IParkingGroup> ParkingGroups { get; }

    private IParkingService ParkingService { get; }

    public DropCarsParkingEditorViewModel(IReadOnlyList<IParkingGroup> parkings, IParkingService parkingService)
    {
        ParkingService = parkingService ?? throw new ArgumentNullException(nameof(parkingService));
        ParkingGroups = parkings ?? throw new ArgumentNullException(nameof(parkings));
    }

    protected override CloseAllParkingRequest GetParameter()
    {
        // Every group given to the constructor is included; the user does not choose among them.
        var groupIds = ParkingGroups.Select(x => x.GetID()).ToList();
        return new CloseAllParkingRequest(Timestamp, groupIds);
    }

    protected override async Task<IReadOnlyList<ParkingEvent>> ModifyCoreAsync(CloseAllParkingRequest request, CancellationToken cancellationToken)
    {
        // Groups whose server lookup yields null are skipped, and Distinct collapses groups that
        // share a server object. Two groups on one server plus one group on another therefore give
        // two calls, and each call receives the full ID list. Each call runs with
        // CancellationToken.None.
        return (await Task.WhenAll(ParkingGroups
            .Select(x => x.GetServer(ParkingService))
            .Where(x => x != null)
            .Distinct()
            .Select(x => x.DropAllCarsAsync(request, CancellationToken.None))
            .ToList())
            .ConfigureAwait(false))
            .SelectMany(x => x)
            .ToList();
    }
}
