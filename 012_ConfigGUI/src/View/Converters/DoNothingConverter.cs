namespace ConfigGUI.View.Converters
{
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// An empty converter that returns the input value unchanged.
    /// </summary>
	public sealed class DoNothingConverter : IValueConverter
	{
		/// <summary>
        /// Converts the value without modification.
        /// </summary>
		/// <param name="value">@en Source value. @ru Исходное значение.</param>
		/// <param name="targetType">@en Target type. @ru Целевой тип.</param>
		/// <param name="parameter">@en Converter parameter. @ru Параметр конвертера.</param>
		/// <param name="culture">@en Culture info. @ru Информация о культуре.</param>
		/// <returns>@en The original value. @ru Исходное значение.</returns>
		public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture) =>
			value;

        /// <summary>
        /// Converts the value back without modification.
        /// </summary>
		/// <param name="value">@en Source value. @ru Исходное значение.</param>
		/// <param name="targetType">@en Target type. @ru Целевой тип.</param>
		/// <param name="parameter">@en Converter parameter. @ru Параметр конвертера.</param>
		/// <param name="culture">@en Culture info. @ru Информация о культуре.</param>
		/// <returns>@en The original value. @ru Исходное значение.</returns>
		public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture) =>
			value;
	}
}
