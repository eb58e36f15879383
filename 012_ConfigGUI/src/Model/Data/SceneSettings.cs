using ConfigGUI.ViewModel.EditChannelModules;

namespace ConfigGUI.Model.Data;

/// <summary>
/// The scene of a channel in the program's own enums, which the editor binds to;
/// AnalyticsChannel.ConstructSdkChannel turns it back into the SDK's settings.
/// </summary>
public sealed class SceneSettings : NotifyObject
{
    private SceneType _sceneType;
    private SceneMotion _sceneMotion;
    private SceneSpeed _sceneSpeed;
    private CameraSettings _camera = new();

    public SceneType SceneType { get => _sceneType; set => RaisePropertyChanged(ref _sceneType, value); }

    public SceneMotion SceneMotion { get => _sceneMotion; set => RaisePropertyChanged(ref _sceneMotion, value); }

    public SceneSpeed SceneSpeed { get => _sceneSpeed; set => RaisePropertyChanged(ref _sceneSpeed, value); }

    public CameraSettings Camera { get => _camera; set => RaisePropertyChanged(ref _camera, value); }

    public SceneSettings()
    {
    }

    /// <summary>
    /// Each SDK value is taken by its name: the two enums name the same values but number some
    /// of them differently (MultipleObjects).
    /// </summary>
    public SceneSettings(TelreRex.Analytics.SDK.SceneSettings scene)
    {
        SceneType = ByName<SceneType>(scene.SceneType);
        SceneMotion = ByName<SceneMotion>(scene.SceneMotion);
        SceneSpeed = ByName<SceneSpeed>(scene.SceneSpeed);
        if (scene.Camera != null)
            Camera = new CameraSettings(scene.Camera);
    }

    internal static TEnum ByName<TEnum>(Enum value) where TEnum : struct, Enum => Enum.Parse<TEnum>(value.ToString());
}
