using System.Windows;

namespace TelreRex.ObjectMap
{
	/// <summary>
	/// Элемент карты объектов
	/// </summary>
	public interface IObjectMapElement
	{
		/// <summary>
		/// Позиция элемента на карте объектов
		/// </summary>
		Point Position { get; }

		/// <summary>
		/// Масштаб иконки
		/// </summary>
		double Scale { get; set; }

		/// <summary>
		/// Угол для направления камер
		/// </summary>
		double Angle { get; set; }

		/// <summary>
		/// Передвинуть элемент на результляную позицию
		/// </summary>
		void MoveToRelativePosition(Point relativePosition);

		/// <summary>
		/// Сделать изменения относительно размеров из прошлого окна
		/// </summary>
		void ReformatScale(double oldWidth, double oldHeight, double newWidth, double newHeight);
	}
}
