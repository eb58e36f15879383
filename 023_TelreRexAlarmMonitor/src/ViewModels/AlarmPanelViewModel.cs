using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using Catel.MVVM;
using System.Windows.Threading;
using TelreRex.Client;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.GamePad;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.ViewModels;
using TelreRex.AlarmMonitor.Models;
using TelreRex.UICommon.Collections;

namespace TelreRex.AlarmMonitor.ViewModels
{
	/// <summary>
	/// Панель видеомонитора автоматизированного рабочего места для отображения тревожных видео с камер
	/// </summary>
	public sealed class AlarmPanelViewModel : VideoPanelBaseViewModel
	{
		#region Fields

		/// <summary>
		/// Поле для синхронизации потоков при добавлении нового канала в одну из ячеек видеостены
		/// </summary>
		private readonly object _addChannelLocker = new();

		/// <summary>
		/// Конкретный поток (UI-поток) для выполнения кода, который исторически взаимодействовал с UI элементами
		/// </summary>
		private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

		/// <summary>
		/// Последнее событие, которое отображается во встроенном видеоплеере
		/// </summary>
		private AnalyticsEvent _lastEvent;

		/// <summary>
		/// Настройки обнаружения для канала события ранее запущенного плеера
		/// </summary>
		private IReadOnlyList<AnalyticsDetectorSettings> _detectorSettings;

		/// <summary>
		/// Обработчик добавления и удаления из коллекции каналов
		/// </summary>
		private CollectionChangedHandler<AlarmChannel> _alarmChannelsCollectionChangedHandler;

		/// <summary>
		/// Контроллер сетки плееров
		/// </summary>
		private readonly GridControllerBase<RealTimePlayer, RealtimeProcessing> _gridController;

		#endregion


		#region Instantiating

		/// <summary>
		/// Инициализирует экземпляр видеопанели режима тревог
		/// </summary>
		/// <param name="videoPanel">Модель видеопанели</param>
		/// <param name="viewModelFactory">Фабрика моделей отображений страниц и окон</param>
		/// <param name="hotKeysCommandsProvider">Обработчик событий нажатий сочетаний клавиш</param>
		/// <param name="gridControllerFactory">Фабрика контроллера сетки плееров</param>
		/// <param name="joystick">Обработчик событий нажатий кнопок геймпада Xbox</param>
		/// <param name="analyticsLinkService">Сервис сопоставления событий аналитики с исходными объектами</param>
		public AlarmPanelViewModel(VideoPanel videoPanel, IViewModelFactory viewModelFactory, IHotKeysCommandsProvider hotKeysCommandsProvider, IGridControllerFactory gridControllerFactory, IJoystick joystick, IAnalyticsLinkService analyticsLinkService)
			: base(videoPanel, viewModelFactory, hotKeysCommandsProvider, joystick)
		{
			// The factory is only used here to create the grid controller, so it is checked at
			// once rather than failing on the call below.
			if (gridControllerFactory == null) throw new ArgumentNullException(nameof(gridControllerFactory));

			AnalyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));

			// One grid controller serves this panel for its whole life and is disposed in
			// CloseAsync.
			_gridController = gridControllerFactory.CreateRealtimeController();
			// These two subscriptions keep the grid controller's cell set in step with the panel's
			// cell view models. CloseAsync removes them.
			this.CellViewModelsCreated += OnCellViewModelsCreated;
			this.CellViewModelsRemoved += OnCellViewModelsRemoved;
		} //AlarmPanelViewModel
		#endregion


		#region Properties

		/// <summary>
		/// Сервис сопоставления событий аналитики с исходными объектами
		/// </summary>
		private IAnalyticsLinkService AnalyticsLinkService { get; }

		/// <summary>
		/// Обработчик событий аналитики, поступающих в систему видеонаблюдения
		/// </summary>
		private IAlarmMonitor AlarmMonitor { get; set; }

		/// <summary>
		/// Подписчик событий аналитики
		/// </summary>
		private AlarmMonitorEventsSubscriber AlarmMonitorEventsSubscriber { get; set; }

		#endregion


		#region Events

		/// <summary>
		/// AlarmMonitor is assigned only in Init, so Init must run before this method.
		/// </summary>
		protected override System.Threading.Tasks.Task InitializeAsync()
		{
			AlarmMonitor.HideAll();

			// The panel keeps its cell count but starts with all cells empty. For example, a saved
			// layout of 4 cells becomes 4 empty cells ready for alarm channels.
			var count = VideoPanel.Cells.Count;
			VideoPanel.Cells.Clear();

			for (int i = 0; i < count; i++)
			{
				var videoCell = global::TelreRex.Client.SDK.VideoCell.Empty();
				VideoPanel.Cells.Add(videoCell);
			}

			_gridController.SetCellsAsync(Cells);

			return base.InitializeAsync();
		}

		/// <inheritdoc />
		protected override async Task CloseAsync()
		{
			// Handlers are detached before the controller is disposed, so no late cell events
			// reach a disposed controller.
			CellViewModelsCreated -= OnCellViewModelsCreated;
			CellViewModelsRemoved -= OnCellViewModelsRemoved;

			AlarmMonitor.EventChanging -= AlarmMonitorOnEventChanging;
			// This handler is created only in Init.
			_alarmChannelsCollectionChangedHandler.Dispose();

			await _gridController.DisposeAsync();
			await base.CloseAsync();
		} //CloseAsync


		/// <summary>
		/// Что происходит после удаления каналов из списка каналов
		/// </summary>
		/// <param name="alarmChannels">Список каналов</param>
		private void OnRemoveAlarmChannels(IEnumerable<AlarmChannel> alarmChannels)
		{
			// The work is queued on the dispatcher captured at construction. Cell changes run on
			// that thread whichever thread changed AlarmChannels, and they run after this method
			// returns.
			_dispatcher.BeginInvoke(() =>
			{
				foreach (var alarmChannel in alarmChannels)
				{
					// Matching cells are found before the channel is removed, so the lookup still
					// sees the cells showing it. The lookup is skipped when no cell is expanded,
					// that is when the index is negative.
					var expandedCellIndex       = ExpandedCellIndex;
					var expandedIndexWithThisId = expandedCellIndex >= 0
						? FindIndexesWithChannel(alarmChannel.Channel)
						: Array.Empty<int>();

					RemoveChannelFromVideoPanel(alarmChannel.Channel);

					// The expanded view is closed only if it showed the removed channel.
					if (expandedIndexWithThisId.Contains(expandedCellIndex)) ExpandedCell = null;
				}
			});
		} //OnRemoveAlarmChannels


		/// <summary>
		/// Находит ячейки, которые транслируют из названного канала
		/// </summary>
		/// <param name="channel">Канал</param>
		/// <returns>Индекс ячейки</returns>
		private IReadOnlyList<int> FindIndexesWithChannel(IServerChannel channel)
		{
			// Cells with a null marker hold no channel and never match. If no cell shows the
			// channel, the result is an empty list.
			var indexes = new List<int>(Cells.Count);
			for (int i = 0; i < Cells.Count; i++)
			{
				VideoCellBaseViewModel videoCell = Cells[i];
				if ((videoCell.Marker != null) && (videoCell.Marker == channel.Marker)) indexes.Add(i);
			}
			return indexes;
		} //FindIndexesWithChannel


		/// <summary>
		/// Что происходит после добавления каналов в коллекцию каналов
		/// </summary>
		/// <param name="alarmChannels">Список каналов</param>
		private void OnAddAlarmChannels(IEnumerable<AlarmChannel> alarmChannels)
		{
			_dispatcher.BeginInvoke(() =>
			{
				foreach (var alarmChannel in alarmChannels)
				{
					var channel             = alarmChannel.Channel;
					var alarmMonitorMessage = alarmChannel.Event;

					// When no cell is empty, the alarm channel is not shown at all.
					lock (_addChannelLocker)
					{
						if (HasEmptyCell)
						{
							// These fields are set just before the add so that a cell view model
							// created during it can pick them up in CreateVideoCellViewModel.
							// _lastEvent is cleared afterwards so cells created later do not show
							// this event.
							_lastEvent        = alarmMonitorMessage as AnalyticsEvent;
							_detectorSettings = AnalyticsLinkService.GetChannelSettings(channel);
							TryAddChannelToVideoPanel(channel);
							_lastEvent = null;
						}
					}
				}
			});
		} //OnAddAlarmChannels


		/// <summary>
		/// Создание модели отображения ячейки
		/// </summary>
		/// <param name="videoCell">Модель ячейки видеостены</param>
		/// <returns>Модель отображения ячейки</returns>
		private VideoCellBaseViewModel CreateVideoCellViewModel(VideoCell videoCell)
		{
			// A null marker gives a stub cell, which gets no property handler and shows no event.
			if (videoCell.Marker == null) return ViewModelFactory.CreateViewModel<VideoCellStubViewModel>(videoCell);

			var viewModel = ViewModelFactory.CreateViewModel<VideoCellViewModel>(videoCell);
			// This handler is detached in DeleteVideoCellViewModels.
			viewModel.PropertyChanged += VideoCellViewModel_PropertyChanged;

			var ev            = _lastEvent;
			var detectorFlags = _detectorSettings;
			// The event message is shown only when the selected profile allows events.
			if (AlarmMonitorEventsSubscriber.SelectedProfile.IsShowEvents && (ev != null))
				viewModel.ShowEventMessage(ev, detectorFlags);

			return viewModel;
		} //CreateVideoCellViewModel


		/// <summary>
		/// Что происходит после изменения свойств моделей отображений ячеек видеостены
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void VideoCellViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender is not VideoCellViewModel videoCellViewModel) return;

			// Only PTZ popup and freeze changes affect how long the alarm channel is held.
			if ((e.PropertyName != nameof(VideoCellViewModel.PtzPopupOpened)) &&
				(e.PropertyName != nameof(VideoCellViewModel.IsFreezed))) return;
			if (AlarmMonitorEventsSubscriber.SelectedProfile == null) return;

			var marker = videoCellViewModel.Channel?.Marker;
			if (marker == null) return;

			// Only AlarmChannelTimer entries carry a timer, so other alarm channels are left as
			// they are.
			var alarmChannelTimer = AlarmMonitor.AlarmChannels.FirstOrDefault(c => c.Channel.Marker == marker) as AlarmChannelTimer;

			if (alarmChannelTimer == null) return;

			// While the cell is frozen or its PTZ popup is open, the timer is relaunched for one
			// day, so the channel stays while the operator works with it.
			if (videoCellViewModel.PtzPopupOpened || videoCellViewModel.IsFreezed)
				alarmChannelTimer.LaunchTimer(TimeSpan.FromDays(1));
			else
			{
				if (!videoCellViewModel.PtzPopupOpened) alarmChannelTimer.LaunchTimer(TimeSpan.FromSeconds(10));
				if (!videoCellViewModel.IsFreezed) alarmChannelTimer.LaunchTimer(TimeSpan.FromSeconds(3));
			}
		} //VideoCellViewModel_PropertyChanged
		#endregion


		#region Methods

		/// <summary>
		/// Init must be called before InitializeAsync and CloseAsync, because both use what is
		/// assigned here.
		/// </summary>
		internal void Init(IAlarmMonitor alarmMonitor, AlarmMonitorEventsSubscriber alarmMonitorEventsSubscriber)
		{
			AlarmMonitor                             = alarmMonitor;
			AlarmMonitorEventsSubscriber             = alarmMonitorEventsSubscriber;
			_alarmChannelsCollectionChangedHandler   = new CollectionChangedHandler<AlarmChannel>(AlarmMonitor.AlarmChannels, OnAddAlarmChannels, OnRemoveAlarmChannels);
			AlarmMonitor.EventChanging              += AlarmMonitorOnEventChanging;
		}


		/// <summary>
		/// При смене события подписки заменяем номера каналов-источников
		/// </summary>
		/// <param name="ev">Событие аналитики</param>
		private void AlarmMonitorOnEventChanging(AnalyticsEvent ev)
		{
			// Events are ignored unless the selected profile shows them.
			if (!AlarmMonitorEventsSubscriber.SelectedProfile.IsShowEvents) return;
			_lastEvent = ev;

			// Text integration events go to the cell whose marker matches the event source. They
			// get empty detector settings, and no settings lookup is made.
			if (ev is TextIntegrationEvent)
			{
				var cell = Cells.FirstOrDefault(c => c.Marker == ev.Source);
				cell?.RaiseEventChanging(ev, Array.Empty<AnalyticsDetectorSettings>());
				return;
			}

			if (_lastEvent is not MarkerEvent markerEvent) return;
			var videoCell = Cells.FirstOrDefault(x => x.Marker == markerEvent.Source);

			// Only live video cells get detector settings and the event. Stub cells and missing
			// cells get nothing.
			if (videoCell is VideoCellViewModel videoCellViewModel)
			{
				_detectorSettings = AnalyticsLinkService.GetChannelSettings(videoCellViewModel.Channel);
				videoCell?.RaiseEventChanging(ev, _detectorSettings);
			}
		} //AlarmMonitorOnEventChanging


		/// <summary>
		/// Приостанавливаем запущенные плееры в сетке
		/// </summary>
		public void Suspend()
		{
			_gridController.Suspend();
		} //Suspend

		/// <summary>
		/// Запускаем приостановленные плееры в сетке
		/// </summary>
		public void Unsuspend()
		{
			_gridController.Unsuspend();
		} //Unsuspend

		/// <summary>
		/// Что происходит после удаления из видеостены ячеек
		/// </summary>
		/// <param name="deletedVideoCellsViewModels">Список моделей отображений удаленных ячеек</param>
		protected override void DeleteVideoCellViewModels(IEnumerable<VideoCellBaseViewModel> deletedVideoCellsViewModels)
		{
			// Handlers are detached before base removal, so removed cells no longer restart alarm
			// timers.
			foreach (var deletedVideoCellsViewModel in deletedVideoCellsViewModels)
			{
				if (deletedVideoCellsViewModel is VideoCellViewModel viewModel)
					viewModel.PropertyChanged -= VideoCellViewModel_PropertyChanged;
			}

			base.DeleteVideoCellViewModels(deletedVideoCellsViewModels);
		} //DeleteVideoCellViewModels


		/// <summary>
		/// Реакция панели на нажатие сочетаний клавиш
		/// </summary>
		/// <param name="e">Параметры события</param>
		protected override void ProcessOtherHotKeystrokes(HotKeyEventArgs e)
		{
			if (e.CommandName == HotKeys.CellPtzModeSwitch)
			{
				// PTZ is switched only for a selected live cell outside edit mode. The hotkey
				// still goes to the base class either way.
				if (SelectedVideoCell is VideoCellViewModel cell && !IsInEditMode)
					cell.SwitchPtz();
			}

			base.ProcessOtherHotKeystrokes(e);
		} //ProcessOtherHotKeystrokes

		/// <summary>
		/// Создает модели отображения ячеек видеостены
		/// </summary>
		/// <param name="newVideoCells">Список новых ячеек</param>
		/// <returns>Список созданных моделей отображения</returns>
		protected override IReadOnlyList<VideoCellBaseViewModel> CreateVideoCellsViewModels(IReadOnlyList<VideoCell> newVideoCells) =>
			newVideoCells.Select(CreateVideoCellViewModel).ToArray();

		/// <inheritdoc cref="VideoPanelBaseViewModel" />
		protected override bool AreNewlyAddedIsSelected => false;

		/// <summary>
		/// Оповещает контроллер после добавления новых создания новых ячеек
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="createdCells">Список созданных моделей отображения</param>
		private void OnCellViewModelsCreated(object sender, IReadOnlyList<VideoCellBaseViewModel> createdCells)
		{
			// The controller is told about new cells so it can start their players.
			_gridController.AddCells(createdCells);
		}

		/// <summary>
		/// Оповещает контроллер после удаления ячеек перед тем, как ячейки будут удалены из коллекции Cells
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="removedCells">Список удаляемых моделей отображений ячеек</param>
		private void OnCellViewModelsRemoved(object sender, IReadOnlyList<VideoCellBaseViewModel> removedCells)
		{
			// This runs before the cells leave Cells, so the controller can release their players
			// first.
			_gridController.RemoveCells(removedCells);
		} //OnCellViewModelsRemoved
		#endregion
	} //AlarmPanelViewModel
} //TelreRex.AlarmMonitor.ViewModels
