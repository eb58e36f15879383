using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A camera pin as a node of the channel tree.
    /// </summary>
    public class TreePinViewModel : TreeObjectViewModel
    {
        public TreePinViewModel(ICameraPin pin)
        {
            Pin = pin ?? throw new ArgumentNullException(nameof(pin));
        }

        public ICameraPin Pin { get; }

        public override string Name => Pin.Name;
    }
}
