using Catel.MVVM;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Services;

/// <summary>
/// The events' map when no plug-in brings one (049 registers the real one): never available, so
/// no dialog is asked of it.
/// </summary>
public sealed class EventsOnMapStub : IEventsOnMapFactory
{
    public event EventHandler? IsAvailableChanged
    {
        add { }
        remove { }
    }

    public bool IsAvailable => false;

    public ViewModelBase CreateDialog(IEnumerable<AnalyticsEventViewModel> events, Action closeAction)
        => throw new NotSupportedException("No map of events is installed");
}
