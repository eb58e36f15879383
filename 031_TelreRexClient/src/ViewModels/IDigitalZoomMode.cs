/*
 * A named, selectable digital zoom mode that raises change notifications, reports whether virtual
 * PTZ is available and gives its zoom position.
 */
using System.ComponentModel;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    public interface IDigitalZoomMode : INotifyPropertyChanged
    {
        string Name { get; }

        bool IsSelected { get; set; }

        bool IsVirtualPtzAvailable { get; }

        IZoomPosition Position { get; }
    }
}
