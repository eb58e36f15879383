using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models.Channels;

namespace TelreRex.Configurator.ViewModels.TreeElements;

public class CameraOutPinInTreeViewModel(OutPin pin) : CameraPinInTreeViewModel(pin)
{
    protected override string DefaultName => Localization.CameraOutPinDefaultName;
}
