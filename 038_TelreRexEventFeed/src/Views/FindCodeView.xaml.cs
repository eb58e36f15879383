namespace TelreRex.EventFeed.Views;

/// <summary>
/// Логика взаимодействия для FindCodeView.xaml
/// </summary>
public partial class FindCodeView
{
    public FindCodeView()
    {
        // Loads the XAML only; this code-behind adds no behaviour.
        InitializeComponent();
    }
}
