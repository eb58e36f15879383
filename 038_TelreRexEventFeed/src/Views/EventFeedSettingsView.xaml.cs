/*
 * Code-behind for the event feed settings view; the constructor only loads its XAML markup.
 */
using System.Windows;

namespace TelreRex.EventFeed.Views
{
    using Catel.Windows.Controls;

    public partial class EventFeedSettingsView : UserControl
    {
        #region Constructors

        public EventFeedSettingsView()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        #endregion
    }
}
