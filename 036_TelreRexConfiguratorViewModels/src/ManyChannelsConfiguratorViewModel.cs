/*
 * Builds the settings pages shown when several objects are selected at once. It keeps only the
 * video channels and offers a common-settings page and a working-mode page over them. As the
 * selected page changes, the old descriptor is told to stop and the new one to restart.
 */
using System.Collections.ObjectModel;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Channels;

namespace TelreRex.Configurator.ViewModels;

public class ManyChannelsConfiguratorViewModel : ViewModelBase
{

  private readonly IReadOnlyList<VideoChannel> _channels;

  public static readonly PropertyData SelectedSettingProperty = RegisterProperty<ManyChannelsConfiguratorViewModel, ISettingsDescriptor>(x => x.SelectedSetting, default(ISettingsDescriptor), OnSelectedSettingChanged);
  public ISettingsDescriptor SelectedSetting
  {
    get => GetValue<ISettingsDescriptor>(SelectedSettingProperty);
    set => SetValue(SelectedSettingProperty, value);
  }

  /// <summary>
  /// Gets the settings.
  /// </summary>
  /// <value>The settings.</value>
  public ObservableCollection<ISettingsDescriptor> Settings { get; }

  public ManyChannelsConfiguratorViewModel(ModelsList objects)
  {
    Settings = [];

    // Non-channel objects are dropped, and the spread copies the channels once, so later changes
    // to the source list do not reach the descriptors.
    _channels = [.. objects.Objects.OfType<VideoChannel>()];

    var commonChannelsSettingsDescriptor = new ManyChannelsCommonSettingsDescriptor(_channels);
    Settings.Add(commonChannelsSettingsDescriptor);

    Settings.Add(new ManyChannelsWorkingModeSettingsDescriptor(_channels));

    // Assigning the selection last fires OnSelectedSettingChanged, which restarts the common page
    // as the first visible one.
    SelectedSetting = commonChannelsSettingsDescriptor;
  }

  private static void OnSelectedSettingChanged(ManyChannelsConfiguratorViewModel sender, AdvancedPropertyChangedEventArgs args)
  {
    (args.OldValue as ISettingsDescriptor)?.InvokeStopped();
    (args.NewValue as ISettingsDescriptor)?.InvokeRestarted();
  }
}
