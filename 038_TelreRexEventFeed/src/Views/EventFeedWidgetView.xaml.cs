/*
 * Code-behind for the event feed widget view, a Catel user control whose constructor only loads
 * its XAML markup.
 */
namespace TelreRex.EventFeed.Views
{
    using System.Windows;
    using Catel.Windows.Controls;

    /// <summary>
    /// Interaction logic for EventFeedWidgetView.xaml
    /// </summary>
    public partial class EventFeedWidgetView : UserControl
    {
        #region Constructors

        public EventFeedWidgetView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
