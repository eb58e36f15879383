using ConfigGUI.ViewModel.EditChannelModules;

namespace ConfigGUI.ViewModel;

/// <summary>
/// Обертка объекта с возможностью выбора
/// </summary>
public class SelectableObjectWrapper : NotifyObject
{
	private bool _isSelected;

	/// <summary>
	/// Создание обертки
	/// </summary>
	/// <param name="title">Отображаемое название</param>
	/// <param name="index">Индекс объекта</param>
	public SelectableObjectWrapper(string title, int index)
	{
		Title = title;
		// Index holds the channel key from the imported file. CalcLists compares it with server
		// channel indexes, while Title is used only for display.
		Index = index;
	}

	/// <summary>
	/// Отображаемое название
	/// </summary>
	public string Title { get; }

	/// <summary>
	/// Индекс объекта
	/// </summary>
	public int Index { get; }

	/// <summary>
	/// Выбран ли объект
	/// </summary>
	public bool IsSelected
	{
		get => _isSelected;
		set => RaisePropertyChanged(ref _isSelected, value);
	}
}
