/*
 * Catel view model for one channel's heat map result. It wraps the report model and resolves the
 * source channel from its SourceMarker through FindAnyChannel. Two items count as equal only when
 * they wrap the very same model instance.
 */
using System;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;

namespace TelreRex.Reports.HeatMaps.ViewModels;

internal class HeatMapChannelReportItemViewModel : ViewModelBase, IEquatable<HeatMapChannelReportItemViewModel>
{
    /// <summary>
    /// Catel will not call BeginEdit/EndEdit/CancelEdit on the model, since it does not handle
    /// IEditableObject here.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    public HeatMapChannelReportModel Model
    {
        get { return GetValue<HeatMapChannelReportModel>(ModelProperty); }
        private set { SetValue(ModelProperty, value); }
    }

    public static readonly PropertyData ModelProperty = RegisterProperty<HeatMapChannelReportItemViewModel, HeatMapChannelReportModel>(x => x.Model);

    public IServerChannel VideoChannel { get; }
    
    public HeatMapChannelReportItemViewModel(HeatMapChannelReportModel model, IChannelsProvider channelsProvider)
    {
        if (channelsProvider == null) throw new ArgumentNullException(nameof(channelsProvider));
        Model = model ?? throw new ArgumentNullException(nameof(model));
        VideoChannel = channelsProvider.FindAnyChannel(model.SourceMarker);
    }

    public bool Equals(HeatMapChannelReportItemViewModel other)
    {
        return other != null && ReferenceEquals(other.Model, this.Model);
    }
}
