using System.Windows;
using System.Windows.Controls;
using TelreRex.UICommon;

namespace TelreRex.Reports.Views;

/// <summary>
/// Binds a report's DateRange to the days selected in a Calendar (SelectionMode SingleRange): a new
/// range selects its days, and the days picked give the range from the first to the last.
/// </summary>
public static class DateRangeSelection
{
    public static readonly DependencyProperty RangeProperty = DependencyProperty.RegisterAttached(
        "Range", typeof(DateRange), typeof(DateRangeSelection),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRangeChanged));

    public static DateRange GetRange(DependencyObject d) => (DateRange)d.GetValue(RangeProperty);

    public static void SetRange(DependencyObject d, DateRange value) => d.SetValue(RangeProperty, value);

    private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not Calendar calendar || e.NewValue is not DateRange range)
            return;

        calendar.SelectedDatesChanged -= OnSelectedDatesChanged;
        if (calendar.SelectedDates.Count == 0 || calendar.SelectedDates.Min() != range.Start.Date || calendar.SelectedDates.Max() != range.End.Date)
        {
            calendar.SelectedDates.Clear();
            calendar.SelectedDates.AddRange(range.Start.Date, range.End.Date);
            calendar.DisplayDate = range.End.Date;
        }

        calendar.SelectedDatesChanged += OnSelectedDatesChanged;
    }

    private static void OnSelectedDatesChanged(object sender, SelectionChangedEventArgs e)
    {
        var calendar = (Calendar)sender;
        if (calendar.SelectedDates.Count > 0)
            SetRange(calendar, new DateRange(calendar.SelectedDates.Min(), calendar.SelectedDates.Max()));
    }
}
