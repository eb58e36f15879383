/*
 * WPF toast view for an AnalyticsToastNotification: it loads its XAML layout, then binds itself to
 * the notification it shows.
 */
using TelreRex.Client.Services;

using ToastNotifications.Core;

namespace TelreRex.Client.Views
{
    /// <summary>
    /// Interaction logic for AnalyticsNotificationView.xaml
    /// </summary>
    public partial class AnalyticsNotificationView : NotificationDisplayPart
    {
        public AnalyticsNotificationView(AnalyticsToastNotification notification)
        {
            InitializeComponent();

            // Runs after InitializeComponent, so the XAML elements already exist when the
            // inherited Bind attaches the notification.
            Bind(notification);
        }
    }
}
