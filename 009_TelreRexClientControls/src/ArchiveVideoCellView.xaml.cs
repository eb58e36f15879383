using System.Windows.Controls;

namespace TelreRex.Client.Controls
{
    /// <summary>
    /// The archive cell of a video panel.
    /// </summary>
    public partial class ArchiveVideoCellView : UserControl
    {
        public ArchiveVideoCellView()
        {
            InitializeComponent();
            SizeChanged += VideoCellView.OnSizeChanged;
        }
    }
}
