/*
 * Maps a view model's sequence of CalendarRange values to the WPF CalendarDateRange items a
 * calendar control uses, and maps them back again. Catel calls CanConvert and CanConvertBack to
 * decide whether this converter applies to a property pair, then calls Convert or ConvertBack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Catel.MVVM;
using Catel.MVVM.Converters;
using TelreRex.Client.SDK.Reports;

namespace TelreRex.Client.ViewModels
{
    public class CalendarIntervalConverter : DefaultViewModelToModelMappingConverter
    {
        public CalendarIntervalConverter(string[] propertyNames) : base(propertyNames) { }

        public override bool CanConvert(Type[] types, Type outType, Type viewModelType)
        {
            // Only the first bound property's type is checked, so the mapping applies when that
            // property holds a CalendarRange sequence and the view expects CalendarDateRange
            // items.
            bool fromRanges = types[0] == typeof(IEnumerable<CalendarRange>);
            bool toDateRanges = outType == typeof(IEnumerable<System.Windows.Controls.CalendarDateRange>);
            return fromRanges && toDateRanges;
        }

        public override object? Convert(object?[] values, IViewModel viewModel)
        {
            var source = (IEnumerable<CalendarRange>?)values[0];
            if (source == null)
            {
                return null;
            }
            // Copies each range into a new list, so the view gets a materialized collection; a
            // null source gives null instead of an empty list.
            return source.Select(r => new System.Windows.Controls.CalendarDateRange(r.Start, r.End)).ToList();
        }

        public override bool CanConvertBack(Type? inType, Type[] outTypes, Type? viewModelType)
        {
            return outTypes[0] == typeof(CalendarRange) && inType == typeof(System.Windows.Controls.CalendarDateRange);
        }

        public override object?[] ConvertBack(object? value, IViewModel viewModel)
        {
            var list = (IEnumerable<System.Windows.Controls.CalendarDateRange>?)value;
            // The result is a one-element array matching the single mapped property; Select is
            // deferred, so the CalendarRange objects are created only when the model enumerates
            // the sequence.
            return new object?[] { list == null ? null : list.Select(r => new CalendarRange
            {
                Start = r.Start,
                End = r.End
            }) };
        }
    }
}
