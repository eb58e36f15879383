/*
 * Exposes a counter report's channels, date range and interval as read-only values, plus a
 * writable device list width; implementations are disposable.
 */
using System;
using System.Collections.ObjectModel;
using TelreRex.Client.SDK.Events;
using TelreRex.Play;
using TelreRex.UICommon;
using GongSolutions.Wpf.DragDrop.Utilities;

namespace TelreRex.Reports.PeopleCounter;

public interface ICounterReportSaveSettingsService : IDisposable
{    
    ObservableCollection<ChannelForSearching> Channels { get; }
    DateRange DateRange { get; }
    TimeSpan Interval { get; }
    /// <summary>
    /// Only member that callers can assign.
    /// </summary>
    double DeviceListWidth { get; set; }
}
