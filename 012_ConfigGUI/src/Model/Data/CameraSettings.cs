using ConfigGUI.ViewModel.EditChannelModules;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Model.Data;

/// <summary>
/// The camera of a scene in the program's own enums: its view of the scene, its field of view,
/// its movement, its height and the perspective drawn over its picture.
/// </summary>
public sealed class CameraSettings : NotifyObject
{
    private CameraView _cameraViewAngle;
    private CameraFieldOfView _viewAngleRelativeToScene;
    private CameraMoveMode _cameraMoveMode;
    private int _installationHeight = 3;
    private CameraPerspective? _perspective;

    public CameraView CameraViewAngle { get => _cameraViewAngle; set => RaisePropertyChanged(ref _cameraViewAngle, value); }

    public CameraFieldOfView ViewAngleRelativeToScene
    {
        get => _viewAngleRelativeToScene;
        set => RaisePropertyChanged(ref _viewAngleRelativeToScene, value);
    }

    public CameraMoveMode CameraMoveMode { get => _cameraMoveMode; set => RaisePropertyChanged(ref _cameraMoveMode, value); }

    /// <summary>
    /// In metres.
    /// </summary>
    public int InstallationHeight { get => _installationHeight; set => RaisePropertyChanged(ref _installationHeight, value); }

    public CameraPerspective? Perspective { get => _perspective; set => RaisePropertyChanged(ref _perspective, value); }

    public CameraSettings()
    {
    }

    public CameraSettings(TelreRex.Analytics.SDK.CameraSettings camera)
    {
        CameraViewAngle = SceneSettings.ByName<CameraView>(camera.CameraView);
        ViewAngleRelativeToScene = SceneSettings.ByName<CameraFieldOfView>(camera.FieldOfView);
        CameraMoveMode = SceneSettings.ByName<CameraMoveMode>(camera.CameraMoveMode);
        InstallationHeight = camera.InstallationHeight;
        Perspective = camera.Perspective;
    }
}
