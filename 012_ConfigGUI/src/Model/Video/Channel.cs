using System.Collections.ObjectModel;
using ConfigGUI.ViewModel.EditChannelModules;

namespace ConfigGUI.Model.Video;

/// <summary>
/// A channel of a connected video server, as the archive and external source editors list it.
/// </summary>
public sealed class Channel : NotifyObject
{
    private bool _useSecondStream;
    private bool _withInnerHost;

    public string Name { get; set; }

    public int CameraIndex { get; set; }

    public int MediaType { get; set; }

    public bool HasSecondStream { get; set; }

    public bool UseSecondStream { get => _useSecondStream; set => RaisePropertyChanged(ref _useSecondStream, value); }

    public bool WithInnerHost { get => _withInnerHost; set => RaisePropertyChanged(ref _withInnerHost, value); }

    public ObservableCollection<Pin> InPins { get; set; } = new();

    public ObservableCollection<Pin> OutPins { get; set; } = new();

    /// <summary>
    /// A 3D camera's media types, as the video server's TelreRexChannel.Is3DChannel reads them
    /// (CubeFemto, ItTechCamera3D).
    /// </summary>
    public bool Is3DChannel() => MediaType is 90 or 92;

    public override string ToString() => Name;
}
