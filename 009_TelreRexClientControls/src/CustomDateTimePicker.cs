/*
 * Date picker whose text box shows only the long date, while the full date and time are kept as a
 * culture-specific string, so a typed date keeps the earlier time of day.
 */
using System;
using System.Globalization;
using MahApps.Metro.Controls;

namespace TelreRex.Client.Controls {
	public class CustomDateTimePicker : DateTimePicker
	{
		string _fullDateTime;

		protected override string GetValueForTextBox()
		{
			_fullDateTime = SelectedDateTime?.ToString(SpecificCultureInfo);
			return SelectedDateTime?.ToString("D", CultureInfo.CurrentCulture);
		}

		protected override void SetSelectedDateTime()
		{
			if (textBox is null)
				return;

			if (DateTime.TryParse(textBox.Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out var valueResult))
			{
				// Only the date comes from the typed text; the time of day comes from the stored
				// full value.
				if (DateTime.TryParse(_fullDateTime, SpecificCultureInfo, DateTimeStyles.None, out var previous))
					valueResult = valueResult.Date + previous.TimeOfDay;
				SetCurrentValue(SelectedDateTimeProperty, valueResult);
				SetCurrentValue(DisplayDateProperty, valueResult);
			}
			else
			{
				SetCurrentValue(SelectedDateTimeProperty, null);
				if (!SelectedDateTime.HasValue)
					WriteValueToTextBox();
			}
		}
	}
}
