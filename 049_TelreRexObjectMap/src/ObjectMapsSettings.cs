using System.Windows.Media;

namespace TelreRex.ObjectMap
{
	/// <summary>
	/// Choices that the map editor offers for the elements' colours.
	/// </summary>
	public class ObjectMapsSettings
	{
		public IReadOnlyList<SolidColorBrush> Colors { get; } =
		[
			Brushes.White, Brushes.Black, Brushes.Gray, Brushes.Red, Brushes.Orange, Brushes.Yellow,
			Brushes.Green, Brushes.DodgerBlue, Brushes.Blue, Brushes.Purple
		];
	}
}
