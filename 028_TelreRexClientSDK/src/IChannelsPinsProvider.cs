using System.Collections.ObjectModel;

namespace TelreRex.Client.SDK;

public interface IChannelsPinsProvider
{
    ReadOnlyObservableCollection<ICameraPin> AllPins { get; }
    ReadOnlyObservableCollection<ICameraInPin> InPins { get; }
    ReadOnlyObservableCollection<ICameraOutPin> OutPins { get; }

    /// <summary>
    /// Each lookup returns null when no pin of that kind has the marker.
    /// </summary>
    ICameraPin? FindAnyPin(Marker marker);
    ICameraInPin? FindInPin(Marker marker);
    ICameraOutPin? FindOutPin(Marker marker);
}
