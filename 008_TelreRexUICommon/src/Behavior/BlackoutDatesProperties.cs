/*
 * Attached properties that turn a list of valid days or valid date intervals into blackout ranges
 * on a MahApps DateTimePicker, and keep the picker's selection in step with a two-way bindable
 * SelectedDateTime. Setting ValidDays or ValidIntervals converts the value to blackout ranges and
 * replaces the picker's blackouts. It then re-checks the selection, and a blacked-out selection is
 * handled as BehaviourOnOutOfRange says. A private per-picker cache remembers a selection hidden
 * by CacheAndSetNull, so a later blackout change can bring it back. SelectedDateTime always pushes
 * values to the picker, but picker changes flow back into it only while IsEnabled is true.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Catel.Collections;
using MahApps.Metro.Controls;
using TelreRex.UICommon.Helpers;

namespace TelreRex.UICommon.Behavior;

/// <summary>
/// Holds only static attached properties and their callbacks; every callback ignores objects that
/// are not a DateTimePicker.
/// </summary>
public class BlackoutDatesProperties
{
    /// <summary>
    /// Per-picker memory of a selection that was cleared because it fell in a blackout under
    /// CacheAndSetNull; a non-null value here wins over the picker's current selection when
    /// blackouts are next reapplied.
    /// </summary>
    private static readonly DependencyProperty CachedSelectedDateTimeProperty = DependencyProperty.RegisterAttached(
        "CachedSelectedDateTimeChanges", typeof(DateTime?), typeof(BlackoutDatesProperties),
        new UIPropertyMetadata(null));

    private static DateTime? GetCachedSelectedDateTime(DependencyObject dpo)
        => (DateTime?)dpo.GetValue(CachedSelectedDateTimeProperty);

    private static void SetCachedSelectedDateTime(DependencyObject dpo, DateTime? value)
        => dpo.SetValue(CachedSelectedDateTimeProperty, value);
    
    /// <summary>
    /// Has no default value; assigning null only clears the blackouts, while an empty list blacks
    /// out every day through GetBlackoutRanges.
    /// </summary>
    public static readonly DependencyProperty ValidDaysProperty =
        DependencyProperty.RegisterAttached("ValidDays", typeof(IReadOnlyList<DateTime>),
            typeof(BlackoutDatesProperties), new FrameworkPropertyMetadata(OnValidDaysPropertyChanged));

    /// <summary>
    /// Defaults to an empty array, so its change callback does not run until a different list is
    /// assigned.
    /// </summary>
    public static readonly DependencyProperty ValidIntervalsProperty =
        DependencyProperty.RegisterAttached("ValidIntervals",typeof(IReadOnlyList<CalendarDateRange>),
            typeof(BlackoutDatesProperties), new FrameworkPropertyMetadata(Array.Empty<CalendarDateRange>(),
                FrameworkPropertyMetadataOptions.None, OnValidIntervalsPropertyChanged));

    public static void SetValidDays(DependencyObject dpo, IReadOnlyList<DateTime> value)
        => dpo.SetValue(ValidDaysProperty, value);
    
    public static void SetValidIntervals(DependencyObject dpo, IReadOnlyList<CalendarDateRange> value)
        => dpo.SetValue(ValidIntervalsProperty, value);
    
    /// <summary>
    /// Binds two-way by default; its callback pushes values to the picker, and the picker's own
    /// changes come back through OnDateTimeChanged only while IsEnabled is true.
    /// </summary>
    public static readonly DependencyProperty SelectedDateTimeProperty =
        DependencyProperty.RegisterAttached("SelectedDateTime", 
            typeof(DateTime?), typeof(BlackoutDatesProperties), 
            new FrameworkPropertyMetadata(defaultValue: null,
                flags: FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                propertyChangedCallback: OnSelectedDateTimePropertyChanged));

    public static DateTime? GetSelectedDateTime(DependencyObject dpo)
        => (DateTime?)dpo.GetValue(SelectedDateTimeProperty);

    public static void SetSelectedDateTime(DependencyObject dpo, DateTime? value)
        => dpo.SetValue(SelectedDateTimeProperty, value);

    /// <summary>
    /// Has no change callback: the choice is read only when ValidDays or ValidIntervals next
    /// changes, so switching it alone does not re-check the current selection.
    /// </summary>
    public static readonly DependencyProperty BehaviourOnOutOfRangeProperty =
        DependencyProperty.RegisterAttached("BehaviourOnOutOfRange",
            typeof(BehaviourOnOutOfRangeType), typeof(BlackoutDatesProperties),
            new FrameworkPropertyMetadata(BehaviourOnOutOfRangeType.CacheAndSetNull));

    public static BehaviourOnOutOfRangeType GetBehaviourOnOutOfRange(DependencyObject dpo)
        => (BehaviourOnOutOfRangeType)dpo.GetValue(BehaviourOnOutOfRangeProperty);
    
    public static void SetBehaviourOnOutOfRange(DependencyObject dpo, BehaviourOnOutOfRangeType value)
        => dpo.SetValue(BehaviourOnOutOfRangeProperty, value);

    public static readonly DependencyProperty IsEnabledProperty =
        DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(BlackoutDatesProperties),
            new PropertyMetadata(false, IsEnabledChanged));

    public static void SetIsEnabled(DependencyObject element, bool value) => element.SetValue(IsEnabledProperty, value);

    public static bool GetIsEnabled(DependencyObject element) => (bool)element.GetValue(IsEnabledProperty);

    private static void OnValidDaysPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        => OnConvertValueAndSetBlackoutDates<IReadOnlyList<DateTime>>(sender, args, GetBlackoutRanges);

    private static void OnValidIntervalsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        => OnConvertValueAndSetBlackoutDates<IReadOnlyList<CalendarDateRange>>(sender, args, GetBlackoutRanges);

    /// <summary>
    /// Shared callback for both validity properties; T is the property's list type, and the
    /// converter maps a value of it to blackout ranges.
    /// </summary>
    private static void OnConvertValueAndSetBlackoutDates<T>(DependencyObject sender, DependencyPropertyChangedEventArgs args,
        Func<T, IEnumerable<CalendarDateRange>> toBlackoutRangesConverter)
    {
        var newValue = (T) args.NewValue;

        if (sender is not DateTimePicker picker)
        {
            return;
        }

        // The selection is captured before anything is cleared, because the next steps wipe it
        // from the picker.
        var selectedDateTime = picker.SelectedDateTime;
        picker.BlackoutDates.Clear();
        // The selection stays cleared while blackouts change and is set again only at the end,
        // after being checked against the new ranges; while IsEnabled has hooked the picker's
        // change event, this null also reaches the attached SelectedDateTime.
        picker.SelectedDateTime = null;

        // A null value leaves the picker with no blackouts at all.
        if (newValue is not null)
        {
            var ranges = toBlackoutRangesConverter(newValue);
            picker.BlackoutDates.AddRange(ranges);
        }

        var cachedSelectedDateTime = GetCachedSelectedDateTime(picker);
        // A cached value wins over the captured one. Example with CacheAndSetNull: day 10 is
        // selected and the new valid days leave it out, so the picker shows nothing and day 10 is
        // cached; when the valid days later include day 10 again, the cache is picked, passes the
        // check below, is cleared, and day 10 is selected again.
        DateTime? selectedTimeToSet = cachedSelectedDateTime is not null ? cachedSelectedDateTime : selectedDateTime;

        if (selectedTimeToSet is null)
        {
            return;
        }

        DateTime? newSelectedDateTime = selectedTimeToSet.Value;
        
        // The check uses the selected value with its time of day.
        if (picker.BlackoutDates.Contains(selectedTimeToSet.Value))
        {
            var behaviourOnOutOfRange = GetBehaviourOnOutOfRange(picker);
            // Any value outside the three enum members throws ArgumentOutOfRangeException.
            var newSelectedDateTimeByBehaviour = behaviourOnOutOfRange switch
            {
                BehaviourOnOutOfRangeType.CacheAndSetNull => (DateTime?) null,
                BehaviourOnOutOfRangeType.SetClosestToNow => GetClosestDateToNow(picker.BlackoutDates),
                BehaviourOnOutOfRangeType.SetClosestToNowDate => GetClosestDateToNow(picker.BlackoutDates).Date,
                _ => throw new ArgumentOutOfRangeException()
            };
            
            // Only CacheAndSetNull remembers the lost value; the two closest-to-now modes replace
            // it and leave any older cache as it is.
            if (behaviourOnOutOfRange == BehaviourOnOutOfRangeType.CacheAndSetNull)
            {
                SetCachedSelectedDateTime(picker, selectedTimeToSet.Value);
            }

            newSelectedDateTime = newSelectedDateTimeByBehaviour;
        }
        else
        {
            // A selection that survives the new blackouts makes any cached value stale.
            SetCachedSelectedDateTime(picker, null);
        }
        
        picker.SelectedDateTime = newSelectedDateTime;
    }

    /// <summary>
    /// Pushes a new attached value to the picker. Null clears the picker. A value whose day is
    /// blacked out is not passed on, so the picker keeps its previous selection while the attached
    /// property holds the refused value.
    /// </summary>
    private static void OnSelectedDateTimePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        if (sender is not DateTimePicker picker)
        {
            return;
        }

        var value = (DateTime?)args.NewValue;

        if (value is null)
        {
            picker.SelectedDateTime = null;
            return;
        }

        if (picker.BlackoutDates.Contains(value.Value.Date))
        {
            return;
        }

        // An accepted value replaces whatever was cached.
        SetCachedSelectedDateTime(picker, null);
        picker.SelectedDateTime = value;
    }
    
    /// <summary>
    /// Copies a picker change into the attached property; its callback then writes the same value
    /// back to the picker, and the loop stops there because a dependency property raises no change
    /// when set to its current value.
    /// </summary>
    private static void OnDateTimeChanged(object sender, RoutedPropertyChangedEventArgs<DateTime?> e)
    {
        if (sender is DateTimePicker picker)
        {
            SetSelectedDateTime(picker, e.NewValue);
        }
    }

    /// <summary>
    /// Turns valid intervals into blackout ranges: CalendarDateRangeHelper.InvertIntervals gives
    /// the gaps, then the day at each finite end of every gap is taken out of the blackout. Ends at
    /// MinValue or MaxValue are left alone, since stepping a day past them would throw.
    /// </summary>
    private static IEnumerable<CalendarDateRange> GetBlackoutRanges(IReadOnlyList<CalendarDateRange> rawValidIntervals)
    {
        // ToList fixes the range objects, so the edits made in the loop are the ones returned.
        var invertedIntervalsWithoutBorders = CalendarDateRangeHelper.InvertIntervals(rawValidIntervals).ToList();
        
        foreach (var intervalWithoutBorders in invertedIntervalsWithoutBorders)
        {
            if (intervalWithoutBorders.Start != DateTime.MinValue)
            {
                intervalWithoutBorders.Start = intervalWithoutBorders.Start.AddDays(1);
            }

            if (intervalWithoutBorders.End != DateTime.MaxValue)
            {
                intervalWithoutBorders.End = intervalWithoutBorders.End.AddDays(-1);
            }
        }
        
        return invertedIntervalsWithoutBorders;
    }
    
    /// <summary>
    /// Used by the two closest-to-now modes, after the new blackouts are already in place.
    /// </summary>
    private static DateTime GetClosestDateToNow(IEnumerable<CalendarDateRange> blackoutRange)
    {
        // If now is blacked out, the start of that blackout minus one second is returned, the last
        // instant of the preceding valid day; if that blackout starts at the minimum date, the day
        // after its end is returned instead; otherwise now itself is returned.
        var nowRange = blackoutRange.FirstOrDefault(x =>
            CalendarDateRangeHelper.ContainsInDays(x, DateTime.Now));
        // Example: if the blackout holding now starts at midnight of day 12, the result is
        // 23:59:59 on day 11; if no blackout holds now, the result is one second before now.
        var closestDate = nowRange?.Start ?? DateTime.Now;

        if (closestDate != DateTime.MinValue)
        {
            // To prevent entering blackout cycle
            closestDate = closestDate.AddSeconds(-1);
        }
        else if (nowRange is not null && nowRange.End.Date != DateTime.MaxValue.Date)
        {
            // Reached when now lies in a blackout starting at MinValue: a blackout from MinValue
            // to day 10 gives midnight of day 11. If that blackout also runs to the last day,
            // MinValue itself is returned.
            closestDate = nowRange.End.Date.AddDays(1);
        }
        
        return closestDate;
    }

    /// <summary>
    /// Turns valid days into the blackout ranges around them, in ascending order. Example: valid
    /// days 3, 4 and 7 of one month give MinValue to day 2, day 5 to day 6, and day 8 to MaxValue.
    /// </summary>
    internal static IEnumerable<CalendarDateRange> GetBlackoutRanges(IReadOnlyList<DateTime> rawValidDays)
    {
        // Null or empty means no valid day, so one range covers the whole calendar.
        if (rawValidDays is not { Count: > 0 })
        {
            yield return new CalendarDateRange(DateTime.MinValue, DateTime.MaxValue);
            yield break;
        }

        // Time parts are dropped and duplicates merged, so two entries on the same day count once
        // and every gap below is measured in whole days.
        var validDays = rawValidDays.Select(x => x.Date).Distinct()
            .OrderBy(x => x).ToList();

        var startDate = validDays[0];
        var endDate = validDays[^1];

        // Skipped when the first valid day is MinValue, where a day earlier would throw.
        if (startDate != DateTime.MinValue)
        {
            yield return new CalendarDateRange(DateTime.MinValue, startDate.AddDays(-1));
        }

        var lastDate = startDate;
        
        for (var i = 1; i < validDays.Count; i++)
        {
            var currentDate = validDays[i];
            var diff = currentDate - lastDate;

            // Adjacent days differ by one and leave no gap; a difference of three, from day 4 to
            // day 7, blacks out days 5 and 6.
            if (diff.Days > 1)
            {
                yield return new CalendarDateRange(lastDate.AddDays(1), currentDate.AddDays(-1));
            }
            
            lastDate = currentDate;
        }

        // Compared with MaxValue's date because valid days are normalized to midnight, and adding
        // a day past it would throw.
        if (endDate != DateTime.MaxValue.Date)
        {
            yield return new CalendarDateRange(endDate.AddDays(1), DateTime.MaxValue);
        }
    }

    /// <summary>
    /// The callback runs only when the value actually changes, so repeated true assignments do not
    /// add the handler twice. Enabling first replays the current attached value into the picker,
    /// then starts listening for picker changes; disabling only stops listening.
    /// </summary>
    private static void IsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not DateTimePicker picker)
        {
            return;
        }

        var isEnabled = (bool)e.NewValue;

        if (isEnabled)
        {
            OnSelectedDateTimePropertyChanged(picker, new DependencyPropertyChangedEventArgs(
                SelectedDateTimeProperty, GetSelectedDateTime(picker), GetSelectedDateTime(picker)));
            picker.SelectedDateTimeChanged += OnDateTimeChanged;
            return;
        }
        
        picker.SelectedDateTimeChanged -= OnDateTimeChanged;
    }

    /// <summary>
    /// How OnConvertValueAndSetBlackoutDates treats a selection that lands in a blackout.
    /// </summary>
    public enum BehaviourOnOutOfRangeType
    {
        /// <summary>
        /// Clears the selection and caches it for a later blackout change.
        /// </summary>
        CacheAndSetNull,
        /// <summary>
        /// Selects the result of GetClosestDateToNow, time included.
        /// </summary>
        SetClosestToNow,
        /// <summary>
        /// Same as SetClosestToNow but keeps only the date, at midnight.
        /// </summary>
        SetClosestToNowDate
    }
}
