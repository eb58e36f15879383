namespace TelreRex.Configurator.Views;

/// <summary>
///     Логика взаимодействия для TimeZonesSettingsView.xaml
/// </summary>
public partial class TimeZonesSettingsView
{
    #region Ctors

    /// <summary>
    /// Loads the XAML markup, so named elements are only usable after this call.
    /// </summary>
    public TimeZonesSettingsView() => InitializeComponent();

    #endregion
}
