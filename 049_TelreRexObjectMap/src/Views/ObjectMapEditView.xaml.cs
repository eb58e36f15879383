using Catel.Windows.Controls;

namespace TelreRex.ObjectMap.Views;

/// <summary>
/// ObjectMapEditView.xaml 的交互逻辑
/// </summary>
public partial class ObjectMapEditView : UserControl
{
    /// <summary>
    /// Only loads the edit panel markup.
    /// </summary>
    public ObjectMapEditView()
    {
        InitializeComponent();
    }
}
