/*
 * Loads the logo widget's markup on Catel's UserControl and does nothing more.
 */
using Catel.Windows.Controls;

namespace TelreRex.ObjectMap.Views;

/// <summary>
/// LogoWidgetView.xaml 的交互逻辑
/// </summary>
public partial class LogoWidgetView : UserControl
{
    public LogoWidgetView()
    {
        InitializeComponent();
    }
}
