using TelreRex.UICommon.Collections;

namespace TelreRex.Client.SDK;

/// <summary>
/// The pins and sensors of a camera.
/// </summary>
public interface ICameraGpio
{
    IReadOnlyObservableCollection<ICameraInPin> InPins { get; }

    IReadOnlyObservableCollection<ICameraOutPin> OutPins { get; }

    IReadOnlyObservableCollection<IGpioSensor> Sensors { get; }
}

/// <summary>
/// The inputs and outputs of a camera that has none.
/// </summary>
public sealed class CameraGpioStub : ICameraGpio
{
    public IReadOnlyObservableCollection<ICameraInPin> InPins { get; } = new AdvancedObservableCollection<ICameraInPin>();

    public IReadOnlyObservableCollection<ICameraOutPin> OutPins { get; } = new AdvancedObservableCollection<ICameraOutPin>();

    public IReadOnlyObservableCollection<IGpioSensor> Sensors { get; } = new AdvancedObservableCollection<IGpioSensor>();
}
