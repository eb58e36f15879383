/*
 * Loads the logo header's markup and does nothing more.
 */
using System.Windows.Controls;

namespace TelreRex.ObjectMap.Views;

/// <summary>
/// LogoHeaderView.xaml 的交互逻辑
/// </summary>
public partial class LogoHeaderView : UserControl
{
    public LogoHeaderView()
    {
        InitializeComponent();
    }
}
