using System.Collections;
using System.Globalization;
using System.Windows.Data;

namespace TelreRex.ObjectMap.Helpers
{
	/// <summary>
	/// True while the second bound value, a list, holds the first: a tree folder's ID and the widget's open folders
	/// (ExpandedFoldersID). A third value, the list's Count, only makes the binding read the list again when it changes.
	/// Back it sets nothing: the folder's Expanded and Collapsed run the commands that change the list.
	/// </summary>
	public class ContainsConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) =>
			values.Length >= 2 && values[1] is IList list && list.Contains(values[0]);

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
			targetTypes.Select(_ => Binding.DoNothing).ToArray();
	}
}
