/*
 * Settings page view model that edits the feed's count limits through Catel model mapping. The
 * feed given to the constructor becomes the model, and MaxEventCount and MaxHistoryEventCount read
 * and write the feed's properties of the same names. MinBoundEventCount and MaxBoundEventCount are
 * fixed when the view model is constructed.
 */
using System;
using Catel.Data;
using Catel.MVVM;

namespace TelreRex.EventHandling.ViewModels;

public class EventHandlingSettingsViewModel : ViewModelBase
{
    public static readonly PropertyData EventFeedProperty =
        RegisterProperty<EventHandlingSettingsViewModel, IEventHandlingFeed>(x => x.EventFeed);

    public static readonly PropertyData MaxEventCountProperty =
        RegisterProperty<EventHandlingSettingsViewModel, int>(x => x.MaxEventCount);

    public static readonly PropertyData MaxHistoryEventCountProperty =
        RegisterProperty<EventHandlingSettingsViewModel, int>(x => x.MaxHistoryEventCount);

    public static readonly PropertyData WidgetProperty =
        RegisterProperty<EventHandlingSettingsViewModel, EventHandlingWidget>(x => x.Widget);


    public EventHandlingSettingsViewModel(IEventHandlingFeed eventFeed)
    {
        EventFeed = eventFeed ?? throw new ArgumentNullException(nameof(eventFeed));

        Widget = eventFeed.Widget;
        MinBoundEventCount = 10;
        // The lower bound is always 10; the upper bound is 300 in a 64-bit process and 100
        // otherwise.
        MaxBoundEventCount = Environment.Is64BitProcess ? 300 : 100;
    }

    /// <summary>
    /// Registered as a Catel model with IEditableObject support turned off, so no edit session is
    /// started on the widget.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    EventHandlingWidget Widget
    {
        get => GetValue<EventHandlingWidget>(WidgetProperty);
        set => SetValue(WidgetProperty, value);
    }


    [Model(SupportIEditableObject = false)]
    IEventHandlingFeed EventFeed
    {
        get => GetValue<IEventHandlingFeed>(EventFeedProperty);
        set => SetValue(EventFeedProperty, value);
    }

    /// <summary>
    /// Mapped to EventFeed.MaxEventCount, so a value set here is written back to the feed.
    /// </summary>
    [ViewModelToModel(nameof(EventFeed))]
    public int MaxEventCount
    {
        get => GetValue<int>(MaxEventCountProperty);
        set => SetValue(MaxEventCountProperty, value);
    }

    [ViewModelToModel(nameof(EventFeed))]
    public int MaxHistoryEventCount
    {
        get => GetValue<int>(MaxHistoryEventCountProperty);
        set => SetValue(MaxHistoryEventCountProperty, value);
    }

    public int MinBoundEventCount { get; }

    public int MaxBoundEventCount { get; }
}
