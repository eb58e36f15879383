using System.Collections.ObjectModel;
using Catel.Data;
using Catel.MVVM;
using Catel.Services;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Settings.Onvif;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Finds ONVIF cameras through the server's network (a probe sent by the server, each camera's
/// answer listed once) and closes with the camera chosen, or with null.
/// </summary>
public class DiscoveryOnvifCameraViewModel : ViewModelBase, IDialogViewModel
{
    public class CameraDescriptor
    {
        public string Name { get; }

        public Uri Url { get; }

        public CameraDescriptor(string name, Uri url)
        {
            Name = name;
            Url = url ?? throw new ArgumentNullException(nameof(url));
        }
    }

    public static readonly PropertyData SelectedCameraProperty = RegisterProperty<DiscoveryOnvifCameraViewModel, CameraDescriptor>(x => x.SelectedCamera);

    private readonly IVideoServer _server;
    private readonly IDispatcherService _dispatcherService;
    private DiscoverySession? _session;

    public ObservableCollection<CameraDescriptor> Cameras { get; } = new();

    public CameraDescriptor SelectedCamera
    {
        get => GetValue<CameraDescriptor>(SelectedCameraProperty);
        set => SetValue(SelectedCameraProperty, value);
    }

    public SnackbarMessageQueue MessageQueue { get; } = new();

    public Command SearchCommand { get; }

    public Command OkCommand { get; }

    public Command CancelCommand { get; }

    public Action<object> CloseDialog { get; set; }

    public DiscoveryOnvifCameraViewModel(IVideoServer server, IDispatcherService dispatcherService)
    {
        _server = server ?? throw new ArgumentNullException(nameof(server));
        _dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
        SearchCommand = new Command(() => _session?.SendDiscoveryMessage());
        OkCommand = new Command(() => CloseDialog?.Invoke(SelectedCamera), () => SelectedCamera is not null);
        CancelCommand = new Command(() => CloseDialog?.Invoke(null));
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        try
        {
            _session = _server.CreateOnvifDiscoverySession((name, url) =>
                _dispatcherService.BeginInvoke(() => Cameras.Add(new CameraDescriptor(name, url))));
            _session.SendDiscoveryMessage();
        }
        catch (Exception e)
        {
            MessageQueue.Enqueue($"{Localization.OnvifCamerasDiscoveryError} {e.Message}");
        }
    }

    protected override Task CloseAsync()
    {
        _session?.Dispose();
        return base.CloseAsync();
    }
}
