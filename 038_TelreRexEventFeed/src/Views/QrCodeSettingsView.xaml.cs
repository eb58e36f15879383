namespace TelreRex.EventFeed.Views;

/// <summary>
/// Логика взаимодействия для QrCodeSettingsView.xaml
/// </summary>
public partial class QrCodeSettingsView
{
    public QrCodeSettingsView()
    {
        // Loads the XAML only; this code-behind adds no behaviour.
        InitializeComponent();
    }
}
