using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.IPCamsDesc;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The dialog that the connection page opens for a recorder's camera with the two model
/// descriptions given; it closes with true when confirmed, so the page reads its settings again,
/// and with false when cancelled. Nothing in the code tells more of what it does.
/// </summary>
public class RegistratorWizardViewModel : ViewModelBase, IDialogViewModel
{
    public class ConstructorArgs
    {
        public IVideoChannel Channel { get; }

        public (CameraModelDescription, CameraModelDescription) ModelDescriptions { get; }

        public SnackbarMessageQueue MessageQueue { get; }

        public ConstructorArgs(IVideoChannel channel, (CameraModelDescription, CameraModelDescription) modelDescriptions, SnackbarMessageQueue messageQueue)
        {
            Channel = channel ?? throw new ArgumentNullException(nameof(channel));
            ModelDescriptions = modelDescriptions;
            MessageQueue = messageQueue;
        }
    }

    public ConstructorArgs Args { get; }

    public Command OkCommand { get; }

    public Command CancelCommand { get; }

    public Action<object> CloseDialog { get; set; }

    public RegistratorWizardViewModel(ConstructorArgs args)
    {
        Args = args ?? throw new ArgumentNullException(nameof(args));
        OkCommand = new Command(() => CloseDialog?.Invoke(true));
        CancelCommand = new Command(() => CloseDialog?.Invoke(false));
    }
}
