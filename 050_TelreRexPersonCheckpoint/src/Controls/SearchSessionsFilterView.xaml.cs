/*
 * Code-behind for the search sessions filter user control; its constructor only loads the
 * XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.PersonCheckpoint.Controls
{
    /// <summary>
    /// Interaction logic for SearchSessionsFilterView.xaml
    /// </summary>
    public partial class SearchSessionsFilterView : UserControl
    {
        public SearchSessionsFilterView()
        {
            InitializeComponent();
        }
    }
}
