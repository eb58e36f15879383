using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;

namespace TelreRex.Reports.DeviceActivity.ViewModels;

/// <summary>
/// One channel's entry in the device-activity report: its model and the channel it names.
/// </summary>
internal class DeviceActivityChannelReportItemViewModel : ViewModelBase
{
    public static readonly PropertyData ModelProperty =
        RegisterProperty<DeviceActivityChannelReportItemViewModel, DeviceActivityChannelReportModel>(x => x.Model);

    [Model(SupportIEditableObject = false)]
    public DeviceActivityChannelReportModel Model
    {
        get => GetValue<DeviceActivityChannelReportModel>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }

    public IServerChannel VideoChannel { get; }

    /// <summary>
    /// What the report view shows for this channel.
    /// </summary>
    public DeviceActivityChannelReportViewModel Report { get; }

    public DeviceActivityChannelReportItemViewModel(DeviceActivityChannelReportModel model, IChannelsProvider channelsProvider)
    {
        if (channelsProvider == null) throw new ArgumentNullException(nameof(channelsProvider));
        Model = model ?? throw new ArgumentNullException(nameof(model));
        VideoChannel = channelsProvider.FindAnyChannel(model.SourceMarker);
        Report = new DeviceActivityChannelReportViewModel(model);
    }
}
