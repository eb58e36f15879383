using System.Windows.Input;
using TelreRex.Client.ViewModels;
using TelreRex.Client.Views;
using ToastNotifications.Core;

namespace TelreRex.Client.Services;

/// <summary>
/// The toast of an analytics event; its command opens the event in the surveillance window.
/// </summary>
public sealed class AnalyticsToastNotification : NotificationBase
{
    private NotificationDisplayPart? _displayPart;

    public AnalyticsToastNotification(AnalyticsEventViewModel analyticsEvent, CustomMessageOptions options, ICommand showEventCommand) : base(options)
    {
        Event = analyticsEvent ?? throw new ArgumentNullException(nameof(analyticsEvent));
        ShowEventCommand = showEventCommand ?? throw new ArgumentNullException(nameof(showEventCommand));
        MaxHeight = options.MaxHeight;
    }

    public override NotificationDisplayPart DisplayPart => _displayPart ??= new AnalyticsNotificationView(this);

    public AnalyticsEventViewModel Event { get; }

    public ICommand ShowEventCommand { get; }

    public double MaxHeight { get; }
}
