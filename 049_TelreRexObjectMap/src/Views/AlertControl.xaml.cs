using System.Windows.Controls;

namespace TelreRex.ObjectMap.Views;

/// <summary>
/// Логика взаимодействия для AlertControl.xaml
/// </summary>
public partial class AlertControl : UserControl
{
    /// <summary>
    /// Builds the visual tree from the paired XAML; named elements and handlers declared there are
    /// unusable until this runs.
    /// </summary>
    public AlertControl()
    {
        InitializeComponent();
    }
}
