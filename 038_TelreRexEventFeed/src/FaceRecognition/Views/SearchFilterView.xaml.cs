using System.Windows.Controls;

namespace TelreRex.EventFeed.FaceRecognition.Views
{
    /// <summary>
    /// Interaction logic for SearchFilterView.xaml
    /// </summary>
    public partial class SearchFilterView : UserControl
    {
        public SearchFilterView()
        {
            // All layout and bindings are declared in the XAML this loads.
            InitializeComponent();
        }
    }
}
