using System.Windows.Controls;

namespace TelreRex.EventFeed;

/// <summary>
/// Логика взаимодействия для CarNumberHeaderView.xaml
/// </summary>
public partial class CarNumberHeaderView : UserControl
{
    /// <summary>
    /// Header view for the car number widget view model, registered in CarNumberPlugin.
    /// </summary>
    public CarNumberHeaderView()
    {
        InitializeComponent();
    }
}
