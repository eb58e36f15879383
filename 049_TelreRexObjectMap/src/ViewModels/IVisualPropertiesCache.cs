using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using GongSolutions.Wpf.DragDrop;

namespace TelreRex.ObjectMap.ViewModels
{
	/// <summary>
	/// Adds element to <see cref="ObjectMapVM"/>
	/// </summary>
	public interface IAddingElement
	{
		/// <summary>
		/// Add new <see cref="ObjectMap"/> with <see cref="IObjectMapElement"/>
		/// </summary>
		Task AddElementAsync(IDropInfo dropInfo);
	}

	/// <summary>
	/// Кэширует визуальные свойства для <see cref="ViewModels.Elements.ObjectMapElementVM"/>.
	/// Визуальные свойства: <see cref="IObjectMapElement.Position"/>, <see cref="IObjectMapElement.Scale"/>, <see cref="IObjectMapElement.Angle"/>
	/// </summary>
	/// <typeparam name="TElement">Тип элемента, который необходимо кэшировать</typeparam>
	public interface IVisualPropertiesCache<in TElement>
		where TElement : IObjectMapElement
	{
		/// <summary>
		/// Cache new visual property <paramref name="e"/> and send to server
		/// </summary>
		void CacheVisualProperties(TElement element, PropertyChangedEventArgs e);

		/// <summary>
		/// Send cached visual properties to server
		/// </summary>
		void SetVisualProperties(TElement element);
	}
}
