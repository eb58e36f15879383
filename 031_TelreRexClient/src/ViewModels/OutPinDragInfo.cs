using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    public sealed class OutPinDragInfo : PinDragInfo
    {
        private OutPinDragInfo(ICameraOutPin pin, Action<PinDragInfo> removeFromSource) : base(pin, removeFromSource)
        {
        }

        public override bool IsOut => true;

        public static OutPinDragInfo CreateFrom(ICameraOutPin pin, Action<PinDragInfo> removeFromSource)
        {
            return new OutPinDragInfo(pin, removeFromSource);
        }
    }
}
