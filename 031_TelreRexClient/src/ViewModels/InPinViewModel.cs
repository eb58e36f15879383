using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// An input pin (a contact the camera reads) shown on a video cell.
    /// </summary>
    public class InPinViewModel : PinViewModelBase
    {
        public InPinViewModel(ICameraInPin pin) : base(pin)
        {
        }

        public new ICameraInPin Pin => (ICameraInPin)base.Pin;

        public override bool IsOut => false;
    }
}
