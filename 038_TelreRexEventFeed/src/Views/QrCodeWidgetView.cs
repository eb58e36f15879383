namespace TelreRex.EventFeed.Views;

/// <summary>
/// Логика взаимодействия для QrCodeWidgetView.xaml
/// </summary>
public partial class QrCodeWidgetView
{
    public QrCodeWidgetView()
    {
        // Loads the XAML only; this code-behind adds no behaviour.
        InitializeComponent();
    }
}
