using Catel.Windows.Controls;

namespace TelreRex.CompoundEvents.Views;

/// <summary>
/// Логика взаимодействия для CompoundEventsSettingsView.xaml
/// </summary>
public partial class CompoundEventsSettingsView : UserControl
{
    public CompoundEventsSettingsView()
    {
        InitializeComponent();
    }
}
