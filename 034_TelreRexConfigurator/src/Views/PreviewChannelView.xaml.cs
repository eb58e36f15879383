/*
 * Code-behind for a XAML view; its constructor only loads the markup-defined layout.
 */
namespace TelreRex.Configurator.Views;

public partial class PreviewChannelView
{
    public PreviewChannelView() => InitializeComponent();
}
