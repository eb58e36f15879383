using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;

namespace ConfigGUI.ViewModel;

/// <summary>
/// Обертка UIElementCollection, возвращающая элементы только заданного типа
/// </summary>
/// <typeparam name="TView">тип элементов</typeparam>
public class FilteredUIElementCollection<TView> where TView : UIElement
{
	private readonly UIElementCollection _source;

	/// <summary>
	/// Создание обертки UIElementCollection
	/// </summary>
	/// <param name="source">UIElementCollection, публикующий все элементы вне зависимости от типа</param>
	public FilteredUIElementCollection([NotNull] UIElementCollection source)
	{
		_source = source ?? throw new ArgumentNullException(nameof(source));
	}

	/// <summary>
	/// Работать с элементами только заданного типа
	/// </summary>
	/// <param name="func">функтор действия, возвращает истину, если элемент необходимо скрыть</param>
	public void Hide(Func<TView, bool> func)
	{
		// Cast<TView> throws InvalidCastException if any child is not a TView, so the panel must
		// hold only TView elements. Every element ends up Visible or Collapsed; func returning
		// true collapses it.
		_source.Cast<TView>().ToList().ForEach(view => view.Visibility = func.Invoke(view) ? Visibility.Collapsed : Visibility.Visible);
	}
}
