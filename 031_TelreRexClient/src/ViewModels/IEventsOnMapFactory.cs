using Catel.MVVM;

namespace TelreRex.Client.ViewModels;

/// <summary>
/// Makes the dialog that shows analytics events on an object map, when a map exists.
/// </summary>
public interface IEventsOnMapFactory
{
    event EventHandler IsAvailableChanged;

    bool IsAvailable { get; }

    ViewModelBase CreateDialog(IEnumerable<AnalyticsEventViewModel> events, Action closeAction);
}
