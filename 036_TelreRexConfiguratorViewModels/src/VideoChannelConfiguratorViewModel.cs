/*
 * Video channel configurator: it hides the base index, channel and settings members with its own,
 * fills three descriptors on initialization and selects the first, and raises Stopped and
 * Restarted on the descriptors as the selected index moves.
 */
using Catel.Data;
using TelreRex.Configurator.SDK.Models.Channels;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace TelreRex.Configurator.ViewModels;

public class VideoChannelConfiguratorViewModel : ChannelConfiguratorViewModel
{
    /// <summary>
    /// The new modifier hides the base registrations, so code typed as the base view model still
    /// reaches the base members.
    /// </summary>
    public static new readonly PropertyData SelectedSettingIndexProperty = RegisterProperty<VideoChannelConfiguratorViewModel, int>(x => x.SelectedSettingIndex);
    public static new readonly PropertyData ChannelProperty = RegisterProperty<VideoChannelConfiguratorViewModel, VideoChannel?>(x => x.Channel);
    public new int SelectedSettingIndex
    {
        get => GetValue<int>(SelectedSettingIndexProperty);
        set => SetValue(SelectedSettingIndexProperty, value);
    }

    public new VideoChannel Channel
    {
        get => GetValue<VideoChannel>(ChannelProperty);
        set => SetValue(ChannelProperty, value);
    }

    public new ObservableCollection<ISettingsDescriptor> Settings { get; }

    public VideoChannelConfiguratorViewModel(VideoChannel channel):base(channel)
    {
        Channel = channel ?? throw new ArgumentNullException(nameof(channel));
        Settings = new();
    }

    protected override Task InitializeAsync()
    {
        InitializeSettings();
        return base.InitializeAsync();
    }

    private void InitializeSettings()
    {
        // Clearing first keeps repeated initialization from stacking duplicates; the index then
        // assumes exactly these three entries.
        Settings.Clear();
        Settings.Add(new ChannelAllSettingsDescriptor(Channel));
        Settings.Add(new ChannelWorkingModeSettingsDescriptor(Channel));
        Settings.Add(new OnvifCameraSettingsRootDescriptor(Channel));
        SelectedSettingIndex = 0;
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        // Old and new values index Settings directly, so any index outside zero to Count minus one
        // throws; moving from 0 to 2 stops the first descriptor and restarts the third.
        if (e.PropertyName == nameof(SelectedSettingIndex))
        {
            if (e.OldValue is int oldIndex)
            {
                Settings[oldIndex].InvokeStopped();
            }

            if (e.NewValue is int newIndex)
            {
                Settings[newIndex].InvokeRestarted();
            }
        }
        base.OnPropertyChanged(e);
    }
}
