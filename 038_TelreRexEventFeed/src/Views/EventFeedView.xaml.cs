/*
 * Code-behind for the event feed view; the constructor just loads the XAML layout.
 */
namespace TelreRex.EventFeed.Views
{
    using System.Windows;
    using Catel.Windows.Controls;

    public partial class EventFeedView : UserControl
    {
        #region Constructors

        public EventFeedView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
