using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon.Display;
using ToastNotifications;
using ToastNotifications.Core;
using ToastNotifications.Lifetime;
using ToastNotifications.Position;

namespace TelreRex.Client.Services;

/// <summary>
/// Only Corner and LifeTime are taken from user settings; the rest are fixed per notifier.
/// </summary>
public class NotifierOptions
{
    public Corner Corner { get; set; } = Corner.BottomRight;
    public double OffsetX { get; } = 10;
    public double OffsetY { get; } = 10;
    public TimeSpan LifeTime { get; set; } = TimeSpan.FromSeconds(30);
    public bool TopMost { get; } = true;
    public double Width { get; } = 350;
    public int MaxCount { get; } = 50;
}

/// <summary>
/// Define a toast notification service.
/// </summary>
public class NotificationService : INotificationService, IDisposable
{
    /// <summary>
    /// Initializes a new instance of the <see cref="NotificationService"/> class.
    /// </summary>
    /// <param name="windowManager">The window manager.</param>
    /// <param name="notificationOptions">The notification options.</param>
    /// <param name="analyticsEventsFactory">The analytics events factory.</param>
    /// <exception cref="System.ArgumentNullException">
    /// windowManager
    /// or
    /// notificationOptions
    /// or
    /// analyticsEventsFactory
    /// </exception>
    public NotificationService(IWindowManager windowManager, SDK.INotificationOptions notificationOptions, TelreRex.Client.Models.Analytics.IAnalyticsEventsFactory analyticsEventsFactory)
    {
        ShowEventCommand = new Command<AnalyticsEventViewModel>(ShowExpandedEvent);

        WindowManager = windowManager ?? throw new ArgumentNullException(nameof(windowManager));
        NotificationOptions = notificationOptions ?? throw new ArgumentNullException(nameof(notificationOptions));
        AnalyticsEventsFactory = analyticsEventsFactory ?? throw new ArgumentNullException(nameof(analyticsEventsFactory));

        ScreenNotifier = CreateNotifier(NotificationOptions);
        // The "close all" toast is queued first on every notifier, so it exists before any
        // analytics toast and RaiseCloseAll can toggle its visibility.
        ScreenNotifier.Notify<CloseAllToastsNotification>(() => CloseAllToastsNotification);

        ChangeWrapper = new ChangeNotificationWrapper(NotificationOptions);
        ChangeWrapper.PropertyChanged += ChangeWrapper_PropertyChanged;
        WindowManager.WindowActivated += WindowManager_WindowActivated;
    }

    /// <summary>
    /// Creates the screen close all toast.
    /// </summary>
    private void CreateCloseToast()
    {
        // The old toast is dropped before the new one is built, so the property never keeps a
        // toast that belongs to a disposed notifier.
        CloseAllToastsNotification = null;
        var messageOptions = new MessageOptions
        {
            ShowCloseButton = false
        };
        CloseAllToastsNotification = new CloseAllToastsNotification(messageOptions, ClearAction)
        {
            CanClose = false
        };
    }

    /// <summary>
    /// Handles the WindowActivated event of the WindowManager control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void WindowManager_WindowActivated(object sender, EventArgs e)
    {
        if (NotificationOptions.HideAllWhenFocused)
            ClearAllMessages();
    }

    /// <summary>
    /// Clear supervisor action.
    /// </summary>
    private void ClearAction()
    {
        if (CloseAllToastsNotification is not null)
            CloseAllToastsNotification.IsHide = true;

        ClearAllMessages();
    }

    /// <summary>
    /// Clears all messages.
    /// </summary>
    private void ClearAllMessages()
    {
        LifetimeSupervisor?.ClearMessages(new ClearAllIfPossible());
    }

    /// <summary>
    /// Resets the notifier.
    /// </summary>
    /// <param name="options">The new options.</param>
    private void ResetNotifier(SDK.INotificationOptions options)
    {
        // Messages are cleared and a fresh close toast is built before disposing, because the new
        // notifier must not reuse the toast attached to the old one.
        ClearAllMessages();

        CreateCloseToast();

        ScreenNotifier.Dispose();
        ScreenNotifier = CreateNotifier(options);
        ScreenNotifier.Notify<CloseAllToastsNotification>(() => CloseAllToastsNotification);
    }

    /// <summary>
    /// Changes the wrapper property changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
    private void ChangeWrapper_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var options = (SDK.INotificationOptions)sender;
        switch (e.PropertyName)
        {
            // A lifetime change updates the current supervisor in place; only a corner change
            // needs a new notifier, since the position provider is fixed at creation.
            case nameof(SDK.INotificationOptions.LifeTime):
                UpdateLifetimeOptions(options.LifeTime);
                break;
            case nameof(SDK.INotificationOptions.Corner):
                ResetNotifier(options);
                break;

            // Turning notifications on needs no action; turning them off removes toasts already on
            // screen.
            case nameof(SDK.INotificationOptions.Enabled) when !options.Enabled:
                ClearAllMessages();
                break;
        }
    }

    /// <summary>
    /// Gets the window manager.
    /// </summary>
    /// <value>
    /// The window manager.
    /// </value>
    private IWindowManager WindowManager { get; }

    /// <summary>
    /// Gets the notification options.
    /// </summary>
    /// <value>
    /// The notification options.
    /// </value>
    private SDK.INotificationOptions NotificationOptions { get; }

    /// <summary>
    /// Gets the analytics events factory.
    /// </summary>
    /// <value>
    /// The analytics events factory.
    /// </value>
    private TelreRex.Client.Models.Analytics.IAnalyticsEventsFactory AnalyticsEventsFactory { get; }

    /// <summary>
    /// Gets the notifier.
    /// </summary>
    /// <value>
    /// The notifier.
    /// </value>
    private Notifier ScreenNotifier { get; set; }

    /// <summary>
    /// Gets the dispatcher.
    /// </summary>
    /// <value>
    /// The dispatcher.
    /// </value>
    private Dispatcher Dispatcher { get; } = Dispatcher.CurrentDispatcher;

    /// <summary>
    /// Gets the options change wrapper.
    /// </summary>
    /// <value>
    /// The options change wrapper.
    /// </value>
    private ChangeNotificationWrapper ChangeWrapper { get; }

    /// <summary>
    /// Gets the lifetime supervisor.
    /// </summary>
    /// <value>
    /// The lifetime supervisor.
    /// </value>
    private TimeAndCountBasedLifetimeSupervisor LifetimeSupervisor { get; set; }

    /// <summary>
    /// Gets the close all toasts notification.
    /// </summary>
    /// <value>
    /// The close all toasts notification.
    /// </value>
    private CloseAllToastsNotification CloseAllToastsNotification { get; set; }

    /// <summary>
    /// Gets the primary screen height.
    /// </summary>
    /// <value>
    /// The primary screen height.
    /// </value>
    private static double PrimaryScreenHeight => Screen.PrimaryScreen.Bounds.Height;

    /// <summary>
    /// Gets the show event command.
    /// </summary>
    /// <value>
    /// The show event command.
    /// </value>
    private Command<AnalyticsEventViewModel> ShowEventCommand { get; }

    /// <summary>
    /// Creates a notifier.
    /// </summary>
    /// <param name="notificationOptions">The notification options.</param>
    /// <returns>
    /// The notifier instance.
    /// </returns>
    private Notifier CreateNotifier(SDK.INotificationOptions notificationOptions)
    {
        CreateCloseToast();
        var options = GetNotifierOptions(notificationOptions);

        // Number of toasts that fit on the primary screen at the 300 maximum height: a 1080-pixel
        // screen gives 3, a 250-pixel screen gives 0.
        var maxNotificationsCount = (int)(PrimaryScreenHeight / AnalyticsNotificationOptions.MaxHeight);
        // The old supervisor is unhooked and disposed first so its events cannot toggle the
        // close-all toast of the new notifier.
        if (LifetimeSupervisor is not null)
        {
            LifetimeSupervisor.CloseNotificationRequested -= OnCloseNotificationRequested;
            LifetimeSupervisor.ShowNotificationRequested -= OnShowNotificationRequested;
            LifetimeSupervisor.Dispose();
            LifetimeSupervisor = null;
        }

        // Two limits apply: the screen-fit count from above and the fixed MaxCount of 50.
        LifetimeSupervisor = new TimeAndCountBasedLifetimeSupervisor(options.LifeTime, maxNotificationsCount, options.MaxCount);
        LifetimeSupervisor.CloseNotificationRequested += OnCloseNotificationRequested;
        LifetimeSupervisor.ShowNotificationRequested += OnShowNotificationRequested;

        return new Notifier(cfg =>
        {
            cfg.PositionProvider = new PrimaryScreenPositionProvider(options.Corner, options.OffsetX, options.OffsetY);
            cfg.LifetimeSupervisor = LifetimeSupervisor;

            cfg.Dispatcher = Dispatcher;
            cfg.DisplayOptions.TopMost = options.TopMost;
            cfg.DisplayOptions.Width = options.Width;
        });
    }
    
    /// <summary>
    /// Raises the <see cref="E:ShowNotificationRequested" /> event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="ShowNotificationEventArgs"/> instance containing the event data.</param>
    private void OnShowNotificationRequested(object sender, ShowNotificationEventArgs e)
    {
        // Each show or close recalculates whether the close-all toast should be visible.
        RaiseCloseAll();
    }

    /// <summary>
    /// Raises the <see cref="E:CloseNotificationRequested" /> event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="CloseNotificationEventArgs"/> instance containing the event data.</param>
    private void OnCloseNotificationRequested(object sender, CloseNotificationEventArgs e)
    {
        RaiseCloseAll();
    }

    /// <summary>
    /// Updates the close timeout.
    /// </summary>
    private void UpdateLifetimeOptions(TimeSpan lifetime)
    {
        LifetimeSupervisor?.UpdateLifetime(lifetime);
    }

    /// <summary>
    /// Notifies the asynchronous.
    /// </summary>
    /// <param name="ev">The event.</param>
    public async Task NotifyAsync(MarkerEvent ev)
    {
        if (ev is not AnalyticsEvent analyticsEvent)
            return;

        // Filtering uses the original event type, before face events are converted, so settings
        // must list FaceIdentifiedEvent or FaceNotIdentifiedEvent rather than FaceDetectedEvent.
        if (!CanShow(ev))
            return;

        var ct = CancellationToken.None;

        AnalyticsEvent newEvent = UpgradeEvent(analyticsEvent);

        // ConfigureAwait(false) can resume off the UI thread, hence the dispatcher check before
        // touching the notifier.
        var vm = await AnalyticsEventsFactory.GetEventViewModelAsync(newEvent, Models.Analytics.EventContext.Realtime, ct).ConfigureAwait(false);
        if (Dispatcher.CheckAccess())
            AddNotification(vm);
        else
            _ = Dispatcher.BeginInvoke(AddNotification, vm);
    }

    /// <summary>
    /// Adds the notification.
    /// </summary>
    /// <param name="vm">The event.</param>
    private void AddNotification(AnalyticsEventViewModel vm)
    {
        // An event whose ID is already on screen adds no second toast; it is appended only when
        // the existing toast holds a chaining view model and otherwise dropped.
        var match = GetMatch(vm);
        if (match is null)
        {
            ScreenNotifier.Notify<AnalyticsToastNotification>(() => new AnalyticsToastNotification(vm, AnalyticsNotificationOptions, ShowEventCommand));
        }
        else
        {
            if (match.Event is ChainingEventViewModel chaining)
                chaining.AddEvent(vm);
        }
    }

    /// <summary>
    /// Raises the close all event.
    /// </summary>
    private void RaiseCloseAll()
    {
        if (CloseAllToastsNotification is null)
            return;

        // The close-all toast is hidden unless at least two analytics toasts are present; with no
        // supervisor it stays hidden.
        CloseAllToastsNotification.IsHide = LifetimeSupervisor is null || LifetimeSupervisor.GetAllNotifications().OfType<AnalyticsToastNotification>().Count() <= 1;
    }

    /// <summary>
    /// Upgrades the event.
    /// </summary>
    /// <param name="ev">The identified event.</param>
    private static AnalyticsEvent UpgradeEvent(AnalyticsEvent ev)
    {
        // Both face results become FaceDetectedEvent, so identified and unidentified faces share
        // one toast layout.
        return ev switch
        {
            FaceIdentifiedEvent faceIdentifiedEvent => CreateFaceDetectedEvent(faceIdentifiedEvent, faceIdentifiedEvent.PersonID),
            FaceNotIdentifiedEvent faceNotIdentifiedEvent => CreateFaceDetectedEvent(faceNotIdentifiedEvent, null),
            _ => ev
        };
    }

    /// <summary>
    /// Creates the face detected event.
    /// </summary>
    /// <param name="ev">The event.</param>
    /// <param name="personID">The person person identifier.</param>
    private static FaceDetectedEvent CreateFaceDetectedEvent(AnalyticsEvent ev, string personID)
    {
        return new FaceDetectedEvent(ev.Source, ev.OriginalSource)
        {
            ID = ev.ID,
            Timestamp = ev.Timestamp,
            Region = ev.Region,
            Recognition = new FaceRecognitionData(personID, 100, attempted: true),
            Frame = ev.Frame,
            Scene = ev.Scene
        };
    }

    /// <summary>
    /// Gets the match.
    /// </summary>
    /// <param name="analyticsEvent">The analytics event.</param>
    private AnalyticsToastNotification GetMatch(AnalyticsEventViewModel analyticsEvent)
    {
        var notifications = LifetimeSupervisor?.GetAllNotifications();
        return notifications?.OfType<AnalyticsToastNotification>().FirstOrDefault(x => x.Event.ID == analyticsEvent.ID);
    }

    /// <summary>
    /// Shows the expanded event.
    /// </summary>
    /// <param name="ev">The ev.</param>
    private void ShowExpandedEvent(AnalyticsEventViewModel ev)
    {
        WindowManager.BringToForegroundAllWindows();
        // The event view opens only when the active window hosts a SurveillanceViewModel;
        // otherwise the windows are just brought forward.
        if (WindowManager.GetActiveViewModel() is SurveillanceViewModel viewModel)
        {
            var command = viewModel.ToggleEventViewCommand;
            if (command is not null && command.CanExecute(ev))
                command.Execute(ev);
        }
    }

    /// <summary>
    /// Gets the notifier options.
    /// </summary>
    /// <param name="options">The options.</param>
    private static NotifierOptions GetNotifierOptions(SDK.INotificationOptions options) => new()
    {
        LifeTime = options.LifeTime,
        Corner = ConvertCorner(options.Corner)
    };

    /// <summary>
    /// Converts the corner.
    /// </summary>
    /// <param name="corner">The corner.</param>
    private static Corner ConvertCorner(NotificationAlignment corner)
    {
        return corner switch
        {
            NotificationAlignment.TopRight => Corner.TopRight,
            NotificationAlignment.TopLeft => Corner.TopLeft,
            NotificationAlignment.BottomRight => Corner.BottomRight,
            NotificationAlignment.BottomLeft => Corner.BottomLeft,
            NotificationAlignment.BottomCenter => Corner.BottomCenter,
            _ => Corner.BottomRight,
        };
    }

    /// <summary>
    /// Gets the analytics notification options.
    /// </summary>
    /// <value>
    /// The analytics notification options.
    /// </value>
    private static CustomMessageOptions AnalyticsNotificationOptions { get; } = new()
    {
        FreezeOnMouseEnter = false,
        UnfreezeOnMouseLeave = true,
        ShowCloseButton = true,
        MaxHeight = 300
    };

    /// <summary>
    /// Determines whether this instance can show the specified event.
    /// </summary>
    /// <param name="ev">The ev.</param>
    private bool CanShow(MarkerEvent ev)
    {
        if (!NotificationOptions.Enabled)
            return false;

        if (!CanShowEvent(ev))
            return false;

        // With ShowOnlyNotActive, a focused application window suppresses toasts.
        if (NotificationOptions.ShowOnlyNotActive && HasActiveWindow)
            return false;

        return true;
    }

    /// <summary>
    /// Determines whether this instance can show the specified event.
    /// </summary>
    /// <param name="ev">The ev.</param>
    private bool CanShowEvent(MarkerEvent ev)
    {
        var eventType = ev.GetType();
        return NotificationOptions.EventTypes.Any(x => x == eventType);
    }

    /// <summary>
    /// Gets a value indicating whether this instance has active window.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance has active window; otherwise, <c>false</c>.
    /// </value>
    private bool HasActiveWindow => !Dispatcher.CheckAccess() ? Dispatcher.Invoke(HasActiveWindowCore) : HasActiveWindowCore();

    /// <summary>
    /// The active window core.
    /// </summary>
    private bool HasActiveWindowCore() => WindowManager.GetFocusedViewModel() is not null;

    /// <summary>
    /// Stops this instance.
    /// </summary>
    public void Dispose()
    {
        // Messages are cleared before the notifier is disposed, while the supervisor still holds
        // them.
        ClearAllMessages();

        WindowManager.WindowActivated -= WindowManager_WindowActivated;
        ChangeWrapper.PropertyChanged -= ChangeWrapper_PropertyChanged;
        ChangeWrapper.UnsubscribeFromAllEvents();

        ScreenNotifier.Dispose();
    }
}
