using System.Drawing;

namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Defaults to no shape, black colour, open limits and no weight.
	/// </summary>
	public class ObjectShapeData
	{
		/// <summary>
		/// Фигура события
		/// </summary>
		public Shape Shape { get; set; }

		/// <summary>
		/// Цвет фигуры
		/// </summary>
		public Color Color { get; set; }

		/// <summary>
		/// Лимиты значений
		/// </summary>
		public DataLimits Limits { get; set; }

		/// <summary>
		/// Вес события
		/// </summary>
		public float? Weight { get; set; }

		public ObjectShapeData()
		{
			Limits = new DataLimits();
			Shape = Shape.Nothing;
			Color = Color.Black;
			// Null means no weight is set, which is distinct from a zero weight.
			Weight = null;
		}
	}
}
