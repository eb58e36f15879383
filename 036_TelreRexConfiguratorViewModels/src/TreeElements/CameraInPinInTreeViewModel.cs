using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models.Channels;

namespace TelreRex.Configurator.ViewModels.TreeElements;

public class CameraInPinInTreeViewModel(InPin pin) : CameraPinInTreeViewModel(pin)
{
    protected override string DefaultName => Localization.CameraInPinDefaultName;
}
