using System.Windows;
using System.Windows.Controls;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Controls
{
    /// <summary>
    /// The live cell of a video panel.
    /// </summary>
    public partial class VideoCellView : UserControl
    {
        public VideoCellView()
        {
            InitializeComponent();
            SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// The cell asks its player for frames of the size it is shown at.
        /// </summary>
        internal static void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (((FrameworkElement)sender).DataContext is VideoCellBaseViewModel cell)
                cell.CurrentImageSize = e.NewSize;
        }
    }
}
