/*
 * A Catel view-model-to-model converter that maps a single TimeSpan model property to one of the
 * predefined ReportInterval entries, and back again. CanConvert and CanConvertBack accept only
 * that exact one-TimeSpan-to-ReportInterval pairing.
 */
using Catel.Data;
using Catel.MVVM;
using TelreRex.Reports.Visitors.ViewModels;
using System;
using System.Linq;
using TimeSpan = System.TimeSpan;

namespace TelreRex.Reports.Visitors
{
    public class ReportIntervalConverter : ViewModelToModelConverterBase
    {
        public ReportIntervalConverter(string[] propertyNames) : base(propertyNames)
        {
            
        }

        public override bool CanConvert(Type[] types, Type outType, Type viewModelType)
        {
            return types.Length == 1 && types[0] == typeof(TimeSpan) && outType == typeof(ReportInterval);
        }

        public override object? Convert(object?[] values, IViewModel viewModel)
        {
            // The TimeSpan is matched against ReportInterval.All. A TimeSpan that matches no
            // predefined entry yields null rather than a new interval.
            return ReportInterval.All.FirstOrDefault(x => x.Interval == (TimeSpan) values[0]);
        }

        public override bool CanConvertBack(Type inType, Type[] outTypes, Type viewModelType)
        {
            return outTypes.Length == 1 && outTypes[0] == typeof(ReportInterval) && inType == typeof(TimeSpan);
        }

        public override object?[] ConvertBack(object? value, IViewModel viewModel)
        {
            // Converting back only unwraps the selected entry's Interval into the one-element
            // array expected for the single model property.
            return new object[] { ((ReportInterval)value).Interval };
        }
    }
}
