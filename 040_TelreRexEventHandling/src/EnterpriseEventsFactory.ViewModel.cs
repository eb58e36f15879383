using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using static TelreRex.Enterprise.SDK.API.EventsHandlingHub;

namespace TelreRex.EventHandling;

public partial class EnterpriseEventsFactory
{
    /// <summary>
    /// The item of the handling list: the event with the units of the client's options, the handling
    /// id, severity and escalation time that the server set (none: zero).
    /// </summary>
    private EnterpriseEventViewModel CreateViewModel(AnalyticsEvent analyticsEvent, IServer? server,
        NewEventDescription enterpriseEvent, CancellationToken cancellationToken)
    {
        return new EnterpriseEventViewModel(analyticsEvent, AppOptions.MeasurementUnits, enterpriseEvent.Id,
            enterpriseEvent.Severity, enterpriseEvent.EscalateTime ?? TimeSpan.Zero);
    }
}
