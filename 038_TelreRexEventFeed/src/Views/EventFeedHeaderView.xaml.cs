namespace TelreRex.EventFeed.Views;

/// <summary>
/// Логика взаимодействия для EventFeedHeaderView.xaml
/// </summary>
public partial class EventFeedHeaderView
{
    public EventFeedHeaderView()
    {
        // Loads the XAML only; this code-behind adds no behaviour.
        InitializeComponent();
    }
}
