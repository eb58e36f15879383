using System.Threading;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// An output pin (a relay the camera drives) shown on a video cell; an operator with the right
    /// to control it switches it over.
    /// </summary>
    public class OutPinViewModel : PinViewModelBase
    {
        public new ICameraOutPin Pin => (ICameraOutPin)base.Pin;

        public OutPinViewModel(ICameraOutPin pin) : base(pin)
        {
            SwitchStateCommand = new Command(SwitchState, () => OutPin.HasControlPermission);
        }

        private ICameraOutPin OutPin => Pin;

        public override bool IsOut => true;

        public Command SwitchStateCommand { get; }

        private void SwitchState()
        {
            TaskWatcher.Watch(OutPin.SetStateAsync(State != true, CancellationToken.None), "Switching the out pin failed");
        }
    }
}
