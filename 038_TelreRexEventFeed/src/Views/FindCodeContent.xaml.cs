using System.Windows;
using System.Windows.Controls;

namespace TelreRex.EventFeed.Views;

/// <summary>
/// Логика взаимодействия для FindCodeContent.xaml
/// </summary>
public partial class FindCodeContent
{
    public FindCodeContent()
    {
        // Loads the XAML only; this code-behind adds no behaviour.
        InitializeComponent();
    }
}
