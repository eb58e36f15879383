using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK.Models;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The settings read from the camera over ONVIF (streams, ports, PTZ, pins), edited in place.
/// </summary>
public class ChannelOnvifSettingsViewModel : ViewModelBase
{
    public static readonly PropertyData ModelProperty = RegisterProperty<ChannelOnvifSettingsViewModel, IChannelOnvifSettings>(x => x.Model);

    [Model(SupportIEditableObject = false)]
    public IChannelOnvifSettings Model
    {
        get => GetValue<IChannelOnvifSettings>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }

    public ChannelOnvifSettingsViewModel(IChannelOnvifSettings model)
    {
        Model = model ?? throw new ArgumentNullException(nameof(model));
    }
}
