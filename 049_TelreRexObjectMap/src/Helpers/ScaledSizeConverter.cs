using System.Globalization;
using System.Windows.Data;

namespace TelreRex.ObjectMap.Helpers
{
	/// <summary>
	/// An element's drawn size from its Scale: Size at a scale of 1, so 24 and a scale of 1.5 give 36.
	/// </summary>
	public class ScaledSizeConverter : IValueConverter
	{
		public double Size { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			value is double scale ? scale * Size : Size;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
			throw new NotSupportedException();
	}
}
