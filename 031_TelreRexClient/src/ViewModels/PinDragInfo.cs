using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A camera pin being dragged: what it is and how to take it off the place it was dragged
    /// from (a drop that moves it calls RemoveFromSource).
    /// </summary>
    public abstract class PinDragInfo
    {
        private readonly Action<PinDragInfo> _removeFromSource;

        protected PinDragInfo(ICameraPin pin, Action<PinDragInfo> removeFromSource)
        {
            Pin = pin ?? throw new ArgumentNullException(nameof(pin));
            _removeFromSource = removeFromSource ?? throw new ArgumentNullException(nameof(removeFromSource));
        }

        public ICameraPin Pin { get; }

        public Marker Marker => Pin.Marker;

        public string Name => Pin.Name;

        public bool? State => Pin.State;

        public abstract bool IsOut { get; }

        public void RemoveFromSource()
        {
            _removeFromSource(this);
        }
    }
}
