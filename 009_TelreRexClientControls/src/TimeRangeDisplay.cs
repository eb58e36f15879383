using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TelreRex.UICommon;

namespace TelreRex.Client.Controls;

/// <summary>
/// One day row of TimeProfileDisplay: the day's time ranges as bars over the 24 hours of the
/// row's width, on the Background.
/// </summary>
public class TimeRangeDisplay : Control
{
    public static readonly DependencyProperty TimeZonesProperty =
        DependencyProperty.Register(nameof(TimeZones), typeof(ReadOnlyObservableCollection<TimeRange>),
            typeof(TimeRangeDisplay), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnTimeZonesChanged));

    public ReadOnlyObservableCollection<TimeRange>? TimeZones
    {
        get => (ReadOnlyObservableCollection<TimeRange>?)GetValue(TimeZonesProperty);
        set => SetValue(TimeZonesProperty, value);
    }

    public TimeRangeDisplay()
    {
        Height = 12;
        Margin = new Thickness(0, 2, 0, 2);
        Background = Brushes.LightGray;
        Foreground = Brushes.SteelBlue;
    }

    private static void OnTimeZonesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var display = (TimeRangeDisplay)d;
        if (e.OldValue is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= display.OnTimeZonesCollectionChanged;
        }
        if (e.NewValue is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged += display.OnTimeZonesCollectionChanged;
        }
    }

    private void OnTimeZonesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e) => InvalidateVisual();

    protected override void OnRender(DrawingContext dc)
    {
        base.OnRender(dc);
        dc.DrawRectangle(Background, null, new Rect(0, 0, ActualWidth, ActualHeight));
        if (TimeZones is null)
        {
            return;
        }

        var day = TimeSpan.FromDays(1).TotalSeconds;
        foreach (var range in TimeZones)
        {
            // The time range selector keeps End at or after Start.
            var start = range.Start.TotalSeconds / day * ActualWidth;
            var width = Math.Max(0, (range.End - range.Start).TotalSeconds / day * ActualWidth);
            dc.DrawRectangle(Foreground, null, new Rect(start, 0, width, ActualHeight));
        }
    }
}
