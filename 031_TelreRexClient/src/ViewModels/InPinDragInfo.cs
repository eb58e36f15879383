using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    public sealed class InPinDragInfo : PinDragInfo
    {
        private InPinDragInfo(ICameraInPin pin, Action<PinDragInfo> removeFromSource) : base(pin, removeFromSource)
        {
        }

        public override bool IsOut => false;

        public static InPinDragInfo CreateFrom(ICameraInPin pin, Action<PinDragInfo> removeFromSource)
        {
            return new InPinDragInfo(pin, removeFromSource);
        }
    }
}
