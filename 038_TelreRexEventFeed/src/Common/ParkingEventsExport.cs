/*
 * Two exports share one list of parking view models that is already loaded: one writes it through
 * a ParkingVisitor, the other through a NowInParkingVisitor.
 */
using TelreRex.Client;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.ViewModels;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace TelreRex.EventFeed.Common;

public class ParkingEventsExport : EventsExport<ParkingViewModel, ParkingVisitor>
{
    /// <summary>
    /// The list is wrapped in a completed task, so the fetch function the base class receives
    /// ignores its cancellation token and returns at once.
    /// </summary>
    public ParkingEventsExport(IReadOnlyList<ParkingViewModel> events): 
        base(_ => Task.FromResult(events))
    { }

    protected override ParkingVisitor InitializeVisitor(StreamWriter stream)
    {
        var result = new ParkingVisitor(stream);
        // The header is written before the visitor is returned to the base class.
        result.WriteHeader();
        return result;
    }
}

public class NowInParkingEventsExport : EventsExport<ParkingViewModel, NowInParkingVisitor>
{
    public NowInParkingEventsExport(IReadOnlyList<ParkingViewModel> events) : 
        base(_ => Task.FromResult(events))
    {}

    protected override NowInParkingVisitor InitializeVisitor(StreamWriter stream)
    {
        var result = new NowInParkingVisitor(stream);
        result.WriteHeader();
        return result;
    }
}
