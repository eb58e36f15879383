namespace TelreRex.EventFeed.Views;

/// <summary>
/// Логика взаимодействия для FaceRecognitionSettingsView.xaml
/// </summary>
public partial class FaceRecognitionSettingsView
{
    public FaceRecognitionSettingsView()
    {
        // Loads the XAML only; this code-behind adds no behaviour.
        InitializeComponent();
    }
}
