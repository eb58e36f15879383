using System.Windows.Media;
using Catel.MVVM;

namespace TelreRex.ObjectMap.Helpers
{
	/// <summary>
	/// Between a model's Color and the brush its view model shows.
	/// </summary>
	public class CameraColorConverter : ViewModelToModelConverterBase
	{
		public CameraColorConverter(string[] propertyNames) : base(propertyNames)
		{
		}

		public override bool CanConvert(Type[] types, Type outType, Type viewModelType) => types.Length == 1 && types[0] == typeof(Color);

		public override object Convert(object[] values, IViewModel viewModel) => new SolidColorBrush((Color)values[0]);

		public override bool CanConvertBack(Type inType, Type[] outTypes, Type viewModelType) => outTypes.Length == 1 && outTypes[0] == typeof(Color);

		public override object[] ConvertBack(object value, IViewModel viewModel) => [((SolidColorBrush)value).Color];
	}
}
