/*
 * Computes the height a box of width scale needs to keep a Size's aspect ratio, then adds
 * FixedHeight.
 */
using System;
using System.Windows;
using Catel.MVVM.Converters;

namespace TelreRex.Client.Controls;

/// <summary>Converts a size's aspect ratio into a height</summary>
public class AspectRatioToHeightConverter : ValueConverterBase<Size>
{
	public double FixedHeight { get; set; }
	protected override object Convert(Size originalSize, Type targetType, object parameter)
	{
		// A zero width would divide by zero, so only FixedHeight is returned.
		if (originalSize.Width == 0)
		{
			return this.FixedHeight;
		}

		var scale = 0.0;
		switch (parameter)
		{
			case string svalue:
				double.TryParse(svalue, out scale);
				break;
			case double dbl:
				scale = dbl;
				break;
			case int intvalue:
				scale = intvalue;
				break;
		}
		// E.g. size 200x100, parameter "300", FixedHeight 20: 300*100/200+20 = 170. An unparsable
		// string or a parameter of another type leaves scale at 0, giving FixedHeight.
		return scale * originalSize.Height / originalSize.Width + this.FixedHeight;
	}
}
