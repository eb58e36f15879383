using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models.Servers;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Last wizard slide: the server is rebooted so that the new channels and adapters take effect.
/// </summary>
public class RebootServerSlideViewModel : SlideViewModel
{
    private readonly IVideoServer _server;
    private readonly OnvifCamerasWizzardViewModel.SlidesNavigator _navigator;

    public SnackbarMessageQueue MessageQueue { get; } = new();

    public Command RebootCommand { get; }

    public Command PreviousSlideCommand { get; }

    public RebootServerSlideViewModel(OnvifCamerasWizzardViewModel.SlideArgs args)
    {
        ArgumentNullException.ThrowIfNull(args);
        _server = args.Server;
        _navigator = args.Navigator;
        RebootCommand = new Command(ExecuteReboot);
        PreviousSlideCommand = new Command(() => _navigator.PreviousSlide(this));
    }

    public override void Start()
    {
    }

    public override void Stop()
    {
    }

    private void ExecuteReboot()
    {
        try
        {
            _server.Reboot();
        }
        catch (Exception ex)
        {
            MessageQueue.Enqueue($"{Localization.SeverCommandExecutionError}: {ex.Message}");
        }
    }

    protected override Task CloseAsync()
    {
        MessageQueue.Dispose();
        return base.CloseAsync();
    }
}
