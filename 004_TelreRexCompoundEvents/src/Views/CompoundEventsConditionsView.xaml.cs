using System.Windows.Controls;

namespace TelreRex.CompoundEvents.Views;
/// <summary>
/// Логика взаимодействия для CompoundEventsConditionsView.xaml
/// </summary>
public partial class CompoundEventsConditionsView : UserControl
{
    public CompoundEventsConditionsView()
    {
        InitializeComponent();
    }
}
