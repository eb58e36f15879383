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
		// Stops are spread evenly from 0 to 1, e.g. four colours give offsets 0, 1/3, 2/3, 1; a
		// single colour divides by zero and gets offset 0.
		float num = 1f / (float)(ColorsList.Count - 1);
		float num2 = 0f;
		foreach (Color colors in ColorsList)
		{
			SampleGradientBrush.GradientStops.Add(new GradientStop(colors, num2));
			num2 += num;
		}
		GradientBrush sampleGradientBrush = SampleGradientBrush;
		if (sampleGradientBrush != null)
		{
			// Frozen brushes cannot change afterwards, so callers get a read-only brush that can
			// be shared across threads.
			sampleGradientBrush.Freeze();
		}
	}
}
