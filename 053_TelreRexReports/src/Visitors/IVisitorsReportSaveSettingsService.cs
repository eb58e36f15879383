/*
 * Mirrors the counter report interface, adding separate start and end times next to the date
 * range, channels, interval and disposability.
 */
using System;
using System.Collections.ObjectModel;
using TelreRex.Client.SDK.Events;
using TelreRex.Play;
using TelreRex.UICommon;
using GongSolutions.Wpf.DragDrop.Utilities;

namespace TelreRex.Reports.Visitors;

public interface IVisitorsReportSaveSettingsService : IDisposable
{    
    ObservableCollection<ChannelForSearching> Channels { get; }
    DateRange DateRange { get; }
    DateTime StartTime { get; }
    DateTime EndTime { get; }
    TimeSpan Interval { get; }
    /// <summary>
    /// The one member callers can assign.
    /// </summary>
    double DeviceListWidth { get; set; }
}
