using System;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Models;

/// <summary>
///     Синхронизация выбранных элементов между деревом и панелью
/// </summary>
public class ConditionSelectionSyncManager : NotifyObject
{
	private TrackedAnalyticsCondition _panelSelectedItem;
	private ConditionBaseViewModel _channelSelectedItem;
	/// <summary>
	/// Set while one side pushes its selection to the other, so the echo back through the other
	/// setter does not start a second sync and loop.
	/// </summary>
	private bool _internalChange = false;

	public TrackedAnalyticsCondition PanelSelectedItem
	{
		get => _panelSelectedItem;
		set
		{
			// An unchanged value does nothing, which also ends any round trip between tree and
			// panel.
			if (!SetProperty(ref _panelSelectedItem, value)) return;
			if (_internalChange) return;
			_internalChange = true;
			OnPanelItemSelected(value, _channelSelectedItem);
			_internalChange = false;
		}
	}

	public ConditionBaseViewModel ChannelSelectedItem
	{
		get => _channelSelectedItem;
		set
		{
			if (!SetProperty(ref _channelSelectedItem, value)) return;
			if (_internalChange) return;
			_internalChange = true;
			OnChannelSelected(_panelSelectedItem, value);
			_internalChange = false;
		}
	}

	/// <summary>
	///     Когда запрос синхронизации приходит из основной панели, то вызывается данное действие, для обновления дерева каналов
	/// </summary>
	private Action<TrackedAnalyticsCondition> SyncTreeSelection { get; }

	/// <summary>
	///     Действие для обновления основной панели, когда запрос синхронизации приходит из дерева каналов
	/// </summary>
	private Action<ConditionBaseViewModel> SyncPanelSelection { get; }

	public ConditionSelectionSyncManager(Action<TrackedAnalyticsCondition> syncTreeSelection,
		Action<ConditionBaseViewModel> syncPanelSelection)
	{
		SyncTreeSelection = syncTreeSelection;
		SyncPanelSelection = syncPanelSelection;
	}

	/// <summary>
	/// Both sides are compared by ID; a null element gives a null marker.
	/// </summary>
	private static string GetMarker(TrackedAnalyticsCondition element) => element?.ID;

	/// <summary>
	///     Вызывается при выбранном элементе основной панели
	/// </summary>
	/// <param name="panelSelectedItem">Выбранный элемент основной панели</param>
	/// <param name="channelSelectedItem">Выбранный элемент в списке каналов</param>
	private void OnPanelItemSelected(
		TrackedAnalyticsCondition panelSelectedItem, ConditionBaseViewModel channelSelectedItem)
	{
		var channelMarker = channelSelectedItem?.ID;
		var panelMarker = GetMarker(panelSelectedItem);

		// Differing IDs mean the tree shows something else and must follow the panel, including
		// when the panel selection is cleared.
		if (panelMarker != channelMarker)
		{
			SyncTreeSelection?.Invoke(panelSelectedItem);
		}
		else if (channelSelectedItem != null && panelSelectedItem != null && panelMarker == null)
		{
			SyncTreeSelection?.Invoke(null);
		}
	}

	/// <summary>
	///     Вызывается при выбранном элементе в списке каналов
	/// </summary>
	/// <param name="panelSelectedItem">Выбранный элемент основной панели</param>
	/// <param name="channelSelectedItem">Выбранный элемент в списке каналов</param>
	private void OnChannelSelected(
		TrackedAnalyticsCondition panelSelectedItem, ConditionBaseViewModel channelSelectedItem)
	{
		var channelMarker = channelSelectedItem?.ID;
		var panelMarker = GetMarker(panelSelectedItem);

		// Unlike the panel path, equal null IDs never push anything to the panel.
		if (panelMarker != channelMarker) SyncPanelSelection?.Invoke(channelSelectedItem);
	}
}
