namespace TelreRex.EventFeed.Views;

/// <summary>
/// Логика взаимодействия для AddPersonView.xaml
/// </summary>
public partial class AddPersonView
{
    public AddPersonView()
    {
        // No code-behind logic; behaviour comes entirely from the XAML.
        InitializeComponent();
    }
}
