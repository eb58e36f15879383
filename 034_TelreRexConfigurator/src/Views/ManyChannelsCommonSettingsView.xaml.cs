namespace TelreRex.Configurator.Views;

/// <summary>
/// Common settings of several channels.
/// </summary>
public partial class ManyChannelsCommonSettingsView
{
    public ManyChannelsCommonSettingsView() => InitializeComponent();
}
