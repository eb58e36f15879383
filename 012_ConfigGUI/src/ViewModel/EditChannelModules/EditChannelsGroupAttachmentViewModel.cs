using System.Collections.ObjectModel;
using ConfigGUI.Model.Data;
using ConfigGUI.Resources.Dialog;
using ConfigGUI.View.EditChannelModules;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules;

/// <summary>
/// The channel's groups: every channels group of the server with a check box; the checked ones
/// are the channel's ChannelsGroupsIds, which the editor's save sends.
/// </summary>
public sealed class EditChannelsGroupAttachmentViewModel : HttpServiceViewModel<EditChannelsGroupAttachmentView, DataModel>
{
    private AnalyticsChannel _channel = null!;

    public EditChannelsGroupAttachmentViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
    }

    public ObservableCollection<CheckableChannelsGroup> ChannelsGroups { get; } = new();

    protected override async void OnParameterInitialized()
    {
        base.OnParameterInitialized();
        (_channel, _) = ((AnalyticsChannel, ISaveSettingsProvider))Parameter!;

        var groups = await GetChannelsGroupsAsync(GetServerUri(Model.Data.ActiveServer.Data));
        if (groups == null) return;

        foreach (var group in groups)
        {
            var item = new CheckableChannelsGroup(group, _channel.ChannelsGroupsIds?.Contains(Guid.Parse(group.Id)) == true);
            item.PropertyChanged += (_, _) => _channel.ChannelsGroupsIds = ChannelsGroups
                .Where(g => g.IsChecked)
                .Select(g => Guid.Parse(g.ChannelsGroup.Id))
                .ToArray();
            ChannelsGroups.Add(item);
        }
    }
}
