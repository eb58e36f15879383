/*
 * Holds a named list of colors and, at construction, builds a frozen diagonal gradient brush that
 * spreads those colors evenly from offset 0 to 1 as a preview sample.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace TelreRex.Reports.HeatMaps.Resources;

public class ColorScheme
{
	public string Name { get; }

	public IReadOnlyList<Color> ColorsList { get; }

	public LinearGradientBrush SampleGradientBrush { get; private set; }

	public ColorScheme(string name, IReadOnlyList<Color> colors)
	{
		this.Name = name;
		this.ColorsList = colors;
		BuildSampleGradient();
	}

	private void BuildSampleGradient()
	{
		SampleGradientBrush = new LinearGradientBrush
		{
			StartPoint = new Point(0.0, 0.0),
			EndPoint = new Point(1.0, 1.0)
		};
		// With four colors the step is 1/3, giving stops at 0, 1/3, 2/3 and 1.
		float step = 1f / (ColorsList.Count - 1);
		float offset = 0f;
		foreach (Color color in ColorsList)
		{
			SampleGradientBrush.GradientStops.Add(new GradientStop(color, offset));
			offset += step;
		}
		if (SampleGradientBrush != null)
		{
			SampleGradientBrush.Freeze();
		}
	}
}
