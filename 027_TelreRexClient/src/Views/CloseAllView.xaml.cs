/*
 * WPF toast view for a CloseAllToastsNotification, which loads its XAML layout and then binds to
 * that notification through the inherited Bind.
 */
using TelreRex.Client.Services;

using ToastNotifications.Core;

namespace TelreRex.Client.Views
{
    /// <summary>
    /// Interaction logic for CloseAllView.xaml
    /// </summary>
    public partial class CloseAllView : NotificationDisplayPart
    {
        public CloseAllView(CloseAllToastsNotification notification)
        {
            InitializeComponent();

            Bind(notification);
        }
    }
}
