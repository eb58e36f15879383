/*
 * Immutable pair of range bounds; the constructor takes the lower value first.
 */
namespace TelreRex.Reports.HeatMaps.Controls;

public class SliderRange
{
	public int UpperValue { get; }

	public int LowerValue { get; }

	public SliderRange(int lower, int upper)
	{
		this.UpperValue = upper;
		this.LowerValue = lower;
	}
}
