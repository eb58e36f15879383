using Catel.MVVM;
using TelreRex.Client.ViewModels;

namespace TelreRex.ClientCore.ViewModels;

/// <summary>
/// The dialog that asks to confirm the guarantee terms: Completion is true when confirmed.
/// </summary>
public sealed class GuaranteeConfirmationViewModel : WaitableViewModel<bool>
{
    public GuaranteeConfirmationViewModel()
    {
        ConfirmCommand = new Command(() => CloseWait(true));
        LaterCommand = new Command(() => CloseWait(false));
    }

    public Command ConfirmCommand { get; }

    public Command LaterCommand { get; }
}
