/*
 * Code-behind for OldSearchFilterView; the constructor only loads the view's XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace TelreRex.EventFeed.FaceRecognition.Views
{
    /// <summary>
    /// Interaction logic for OldSearchFilterView.xaml
    /// </summary>
    public partial class OldSearchFilterView : UserControl
    {
        public OldSearchFilterView()
        {
            InitializeComponent();
        }
    }
}
