using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// Логика взаимодействия для StatisticChannel.xaml
/// </summary>
public partial class StatisticChannel : UserControl
{
    /// <summary>
    /// The code-behind only loads the markup and sets up nothing else.
    /// </summary>
    public StatisticChannel()
    {
        InitializeComponent();
    }
}
