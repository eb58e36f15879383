using System.Windows.Controls;

namespace TelreRex.Client.Controls
{
    /// <summary>
    /// The view of a <see cref="TelreRex.Client.ViewModels.VideoPanelBaseViewModel"/>: its cells on its cell grid,
    /// each shown by the view of its kind, and the grid's editor in edit mode.
    /// </summary>
    public partial class VideoPanelControl : UserControl
    {
        public VideoPanelControl()
        {
            InitializeComponent();
        }
    }
}
