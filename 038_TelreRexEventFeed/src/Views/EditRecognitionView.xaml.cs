using Catel.MVVM;

namespace TelreRex.EventFeed.Views;

/// <summary>
/// Логика взаимодействия для EditRecognitionView.xaml
/// </summary>
public partial class EditRecognitionView
{
    public EditRecognitionView()
    {
        // Loads the XAML only; this code-behind adds no behaviour.
        InitializeComponent();
    }
}
