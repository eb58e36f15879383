using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// Логика взаимодействия для ServiceMigrations.xaml
/// </summary>
public partial class ServiceMigrations : UserControl
{
    /// <summary>
    /// The code-behind only loads the markup and sets up nothing else.
    /// </summary>
    public ServiceMigrations() => InitializeComponent();
}
