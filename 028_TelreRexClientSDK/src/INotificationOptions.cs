/*
 * Read-only notification settings: whether they are on, whether only inactive ones show, which
 * event types, lifetime, corner, and whether all hide when focused.
 */
using System;
using System.Collections.ObjectModel;

namespace TelreRex.Client.SDK;

public interface INotificationOptions
{
    bool Enabled { get; }
    bool ShowOnlyNotActive { get; }
    ObservableCollection<Type> EventTypes { get; }
    TimeSpan LifeTime { get; }
    NotificationAlignment Corner { get; }
    bool HideAllWhenFocused { get; }
}
