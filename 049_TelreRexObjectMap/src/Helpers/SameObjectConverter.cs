using System.Globalization;
using System.Windows.Data;

namespace TelreRex.ObjectMap.Helpers
{
	/// <summary>
	/// True while the two bound values are one object: an element's view model and the map's selected one.
	/// </summary>
	public class SameObjectConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) =>
			values.Length == 2 && ReferenceEquals(values[0], values[1]);

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
			throw new NotSupportedException();
	}
}
