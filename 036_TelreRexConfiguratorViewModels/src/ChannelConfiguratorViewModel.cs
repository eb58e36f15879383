using System.Collections.ObjectModel;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK.Models.Channels;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Base of the configurator of one channel: its settings pages and the index of the page shown.
/// </summary>
public abstract class ChannelConfiguratorViewModel : ViewModelBase
{
    public static readonly PropertyData SelectedSettingIndexProperty = RegisterProperty<ChannelConfiguratorViewModel, int>(x => x.SelectedSettingIndex);
    public static readonly PropertyData ChannelProperty = RegisterProperty<ChannelConfiguratorViewModel, IChannel>(x => x.Channel);

    public int SelectedSettingIndex
    {
        get => GetValue<int>(SelectedSettingIndexProperty);
        protected set => SetValue(SelectedSettingIndexProperty, value);
    }

    public IChannel Channel
    {
        get => GetValue<IChannel>(ChannelProperty);
        private set => SetValue(ChannelProperty, value);
    }

    public ObservableCollection<ISettingsDescriptor> Settings { get; } = new();

    protected ChannelConfiguratorViewModel(IChannel channel)
    {
        Channel = channel ?? throw new ArgumentNullException(nameof(channel));
    }
}
