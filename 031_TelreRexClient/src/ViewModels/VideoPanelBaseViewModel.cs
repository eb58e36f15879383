#nullable enable
using System.Collections.Specialized;
using System.Diagnostics;
using Catel.Data;
using Catel.Logging;
using Catel.MVVM;
using JetBrains.Annotations;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.GamePad;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels;

/// <summary>
/// Базовый класс для визуальных контроллеров, которые могут отображать панель с видео ячейками.
/// Предоставляет функциональность для отображения и управления видео ячейками, включая
/// добавление, удаление, объединение ячеек, а также информацию о выбранной ячейке.
/// Поддерживает разные типы отображения видео для живого просмотра и архивных записей.
/// Контроллер обрабатывает горячие клавиши и взаимодействие с различными режимами отображения.
/// </summary>
public abstract class VideoPanelBaseViewModel : ViewModelBase
{
    /// <summary>
    /// Регистрация свойства развернутой ячейки в ViewModel.<br/>
    /// Определяет, как привязка <see cref="ExpandedCell"/> взаимодействует с библиотекой Catel,
    /// такая привязка позволяет XAML контроллеру (<see cref="TelreRex.Client.Controls.VideoPanelControl"/>)
    /// автоматически определять изменения свойства в контексте ViewModel и обновлять интерфейс.
    /// </summary>
    public static readonly PropertyData ExpandedCellProperty = RegisterProperty<VideoPanelBaseViewModel, VideoCellBaseViewModel?>(x => x.ExpandedCell);
    
    /// <summary>
    /// Регистрация свойства выбранной ячейки в ViewModel.<br/>
    /// Определяет, как привязка <see cref="SelectedVideoCell"/> взаимодействует с библиотекой Catel,
    /// такая привязка позволяет XAML контроллеру (<see cref="TelreRex.Client.Controls.VideoPanelControl"/>)
    /// автоматически определять изменения свойства в контексте ViewModel и обновлять интерфейс.
    /// </summary>
    public static readonly PropertyData SelectedVideoCellProperty = RegisterProperty<VideoPanelBaseViewModel, VideoCellBaseViewModel?>(x => x.SelectedVideoCell);

    /// <summary>
    /// Регистрация свойства активности окна в ViewModel.<br/>
    /// Определяет, как привязка <see cref="IsWindowActive"/> взаимодействует с библиотекой Catel,
    /// такая привязка позволяет XAML контроллеру (<see cref="TelreRex.Client.Controls.VideoPanelControl"/>)
    /// автоматически определять изменения свойства в контексте ViewModel и обновлять интерфейс.
    /// </summary>
    public static readonly PropertyData IsWindowActiveProperty = RegisterProperty<VideoPanelBaseViewModel, bool>(x => x.IsWindowActive);

    /// <summary>
    /// Регистрация свойства режима редактирования в ViewModel.<br/>
    /// Определяет, как привязка <see cref="IsInEditMode"/> взаимодействует с библиотекой Catel,
    /// такая привязка позволяет XAML контроллеру (<see cref="TelreRex.Client.Controls.VideoPanelControl"/>)
    /// автоматически определять изменения свойства в контексте ViewModel и обновлять интерфейс.
    /// </summary>
    public static readonly PropertyData IsInEditModeProperty = RegisterProperty<VideoPanelBaseViewModel, bool>(x => x.IsInEditMode);

    /// <summary>
    /// Регистрация свойства возможности расширения выбранной ячейки влево в ViewModel.<br/>
    /// Определяет, как привязка <see cref="CanSelectedCellExpandToLeft"/> взаимодействует с библиотекой Catel,
    /// такая привязка позволяет XAML контроллеру (<see cref="TelreRex.Client.Controls.VideoPanelControl"/>)
    /// автоматически определять изменения свойства в контексте ViewModel и обновлять интерфейс.
    /// </summary>
    public static readonly PropertyData CanSelectedCellExpandToLeftProperty = RegisterProperty<VideoPanelBaseViewModel, bool>(x => x.CanSelectedCellExpandToLeft);

    /// <summary>
    /// Регистрация свойства возможности расширения выбранной ячейки вправо в ViewModel.<br/>
    /// Определяет, как привязка <see cref="CanSelectedCellExpandToRight"/> взаимодействует с библиотекой Catel,
    /// такая привязка позволяет XAML контроллеру (<see cref="TelreRex.Client.Controls.VideoPanelControl"/>)
    /// автоматически определять изменения свойства в контексте ViewModel и обновлять интерфейс.
    /// </summary>
    public static readonly PropertyData CanSelectedCellExpandToRightProperty = RegisterProperty<VideoPanelBaseViewModel, bool>(x => x.CanSelectedCellExpandToRight);

    /// <summary>
    /// Регистрация свойства возможности расширения выбранной ячейки вверх в ViewModel.<br/>
    /// Определяет, как привязка <see cref="CanSelectedCellExpandToUp"/> взаимодействует с библиотекой Catel,
    /// такая привязка позволяет XAML контроллеру (<see cref="TelreRex.Client.Controls.VideoPanelControl"/>)
    /// автоматически определять изменения свойства в контексте ViewModel и обновлять интерфейс.
    /// </summary>
    public static readonly PropertyData CanSelectedCellExpandToUpProperty = RegisterProperty<VideoPanelBaseViewModel, bool>(x => x.CanSelectedCellExpandToUp);

    /// <summary>
    /// Регистрация свойства возможности расширения выбранной ячейки вниз в ViewModel.<br/>
    /// Определяет, как привязка <see cref="CanSelectedCellExpandToDown"/> взаимодействует с библиотекой Catel,
    /// такая привязка позволяет XAML контроллеру (<see cref="TelreRex.Client.Controls.VideoPanelControl"/>)
    /// автоматически определять изменения свойства в контексте ViewModel и обновлять интерфейс.
    /// </summary>
    public static readonly PropertyData CanSelectedCellExpandToDownProperty = RegisterProperty<VideoPanelBaseViewModel, bool>(x => x.CanSelectedCellExpandToDown);

    /// <summary>
    /// Регистрация свойства является ли выбранная ячейка частью группы в ViewModel.<br/>
    /// Определяет, как привязка <see cref="IsSelectedCellGrouped"/> взаимодействует с библиотекой Catel,
    /// такая привязка позволяет XAML контроллеру (<see cref="TelreRex.Client.Controls.VideoPanelControl"/>)
    /// автоматически определять изменения свойства в контексте ViewModel и обновлять интерфейс.
    /// </summary>
    public static readonly PropertyData IsSelectedCellGroupedProperty = RegisterProperty<VideoPanelBaseViewModel, bool>(x => x.IsSelectedCellGrouped);

    /// <summary>
    /// Регистрация свойства коллекции моделей представления видео ячеек.<br/>
    /// Определяет, как привязка <see cref="Cells"/> взаимодействует с библиотекой Catel,
    /// такая привязка позволяет XAML контроллеру (<see cref="TelreRex.Client.Controls.VideoPanelControl"/>)
    /// автоматически определять изменения свойства в контексте ViewModel и обновлять интерфейс.
    /// </summary>
    [UsedImplicitly (ImplicitUseKindFlags.Access, ImplicitUseTargetFlags.WithMembers)]
    public static readonly PropertyData CellsProperty = RegisterProperty<VideoPanelBaseViewModel, ObservableViewModelCollection<VideoCellBaseViewModel, VideoCell>>(x => x.Cells);

    /// <summary>
    /// Регистрация свойства объекта контекста элемента.<br/>
    /// Определяет, как привязка <see cref="DataContextFocusedItem"/> взаимодействует с библиотекой Catel,
    /// такая привязка позволяет XAML контроллеру (<see cref="TelreRex.Client.Controls.VideoPanelControl"/>)
    /// автоматически определять изменения свойства в контексте ViewModel и обновлять интерфейс
    /// с учетом типа объекта контекста.
    /// </summary>
    public static readonly PropertyData DataContextFocusedItemProperty = RegisterProperty<VideoPanelBaseViewModel, object?>(x => x.DataContextFocusedItem);

    /// <summary>
    /// Регистрация свойства модели представления архива бэкапов в ViewModel.<br/>
    /// Определяет, как привязка <see cref="BackupArchiveViewModel"/> взаимодействует с библиотекой Catel,
    /// такая привязка позволяет XAML контроллеру (<see cref="TelreRex.Client.Controls.VideoPanelControl"/>)
    /// автоматически определять изменения свойства в контексте ViewModel и обновлять интерфейс.
    /// </summary>
    public static readonly PropertyData BackupArchiveViewModelProperty = RegisterProperty<VideoPanelBaseViewModel, BackupArchiveViewModel?>(x => x.BackupArchiveViewModel);

    /// <summary>Инициализирует экземпляр класса <see cref="VideoPanelBaseViewModel"/></summary>
    protected VideoPanelBaseViewModel(Client.SDK.VideoPanel videoPanel, IViewModelFactory viewModelFactory, IHotKeysCommandsProvider hotKeysCommandsProvider, IJoystick joystick)
    {
        VideoPanel = videoPanel ?? throw new ArgumentNullException(nameof(videoPanel));
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        HotKeysCommandsProvider = hotKeysCommandsProvider ?? throw new ArgumentNullException(nameof(hotKeysCommandsProvider));
        Joystick = joystick ?? throw new ArgumentNullException(nameof(joystick));

        // Cells mirrors VideoPanel.Cells one to one, and the code relies on it: an index in Cells
        // is used directly in VideoPanel.Cells and in VideoPanel.CellGrid.Cells. Replacing an
        // entry in VideoPanel.Cells replaces the view model at the same index through the two
        // callbacks.
        Cells = new ObservableViewModelCollection<VideoCellBaseViewModel, VideoCell>(VideoPanel.Cells, CreateVideoCellsViewModelsInternal, DeleteVideoCellViewModelsInternal);

        ExpandCellCommand = new Command<VideoCellBaseViewModel>(ExpandCell, CanExpandCell);
        RemoveCellCommand = new Command<VideoCellBaseViewModel>(RemoveCell, CanRemoveCell);
        RemoveSelectedCellCommand = new Command(RemoveSelectedCell, CanRemoveSelectedCell);
        UngroupCellCommand = new Command(BreakSelectedCellsGroup);
        GroupUpCommand = new Command(() => CombineSelectedCellVertically(true));
        GroupDownCommand = new Command(() => CombineSelectedCellVertically(false));
        GroupLeftCommand = new Command(() => CombineSelectedCellHorizontally(true));
        GroupRightCommand = new Command(() => CombineSelectedCellHorizontally(false));
        AddRowCommand = new Command(AddRow, CanAddRow);
        RemoveRowCommand = new Command(RemoveRow, CanRemoveRow);
        AddColumnCommand = new Command(AddColumn, CanAddColumn);
        RemoveColumnCommand = new Command(RemoveColumn, CanRemoveColumn);

        // Setting the selection here goes through OnPropertyChanged, so UpdateEditorProperties
        // fills in the group and expand flags for the first cell before any command is used. On an
        // empty panel the selection stays null and every flag is false.
        SelectedVideoCell = Cells.FirstOrDefault();

        foreach (VideoCellBaseViewModel cell in Cells)
        {
            // The cells are updated once here because Cells_CollectionChanged is only subscribed
            // below and would not have seen the initial cells.
            UpdateCellIsExpanded(cell);
        }

        // These handlers are removed again in CloseAsync; keep the two lists matching, or the
        // provider keeps this instance alive and delivers hotkeys to a closed panel.
        HotKeysCommandsProvider.HotKeyPressed += OnHotKeyPressed;
        HotKeysCommandsProvider.HotKeyReleased += OnHotKeyReleased;
        Cells.CollectionChanged += Cells_CollectionChanged;

        // ExpandedCell is null at this point, so each cell is expanded only by marker match or
        // because it is the only cell.
        ExpandedCell = null;
    }

    /// <summary>Событие, возникающее когда созданы новые модели представления ячеек видео</summary>
    public event EventHandler<IReadOnlyList<VideoCellBaseViewModel>>? CellViewModelsCreated;

    /// <summary> Событие, возникающее после того как модели представления ячеек видео удалены</summary>
    public event EventHandler<IReadOnlyList<VideoCellBaseViewModel>>? CellViewModelsRemoved;

    /// <summary>
    /// Видеопанель, которой управляет модель представления.<br/>
    /// Содержит список ячеек видео <see cref="VideoPanel.Cells"/>
    /// и расположение ячеек <see cref="VideoPanel.CellGrid"/>
    /// </summary>
    [Model(SupportIEditableObject = false)]
    public VideoPanel VideoPanel { get; }

    /// <summary>Ссылка на рычажки и кнопки на геймпаде</summary>
    public IJoystick Joystick { get; }

    /// <summary>
    /// Получает или задает значение, указывающее, находится ли модель представления в режиме редактирования.<br/>
    /// В режиме редактирования доступно больше функций по управлению, в частности, можно удалить ячейку.
    /// </summary>
    public bool IsInEditMode
    {
        get { return GetValue<bool>(IsInEditModeProperty); }
        set { SetValue(IsInEditModeProperty, value); }
    }

    /// <summary> Получает или задает значение, указывающее, активно ли окно</summary>
    public bool IsWindowActive
    {
        get { return GetValue<bool>(IsWindowActiveProperty); }
        set { SetValue(IsWindowActiveProperty, value); }
    }

    /// <summary>Получает или задает выбранную ячейку в данный момент</summary>
    public VideoCellBaseViewModel? SelectedVideoCell
    {
        get { return GetValue<VideoCellBaseViewModel?>(SelectedVideoCellProperty); }
        set { SetValue(SelectedVideoCellProperty, value); }
    }

    /// <summary>Получает или задает значение, указывающее возможность расшиерения выбранной ячейки на экране в левую сторону</summary>
    public bool CanSelectedCellExpandToLeft
    {
        get { return GetValue<bool>(CanSelectedCellExpandToLeftProperty); }
        private set { SetValue(CanSelectedCellExpandToLeftProperty, value); }
    }

    /// <summary>Получает или задает значение, указывающее возможность расширения выбранной ячейки на экране в правую сторону</summary>
    public bool CanSelectedCellExpandToRight
    {
        get { return GetValue<bool>(CanSelectedCellExpandToRightProperty); }
        private set { SetValue(CanSelectedCellExpandToRightProperty, value); }
    }

    /// <summary>Получает или задает значение, указывающее возможность расширения выбранной ячейки на экране вверх</summary>
    public bool CanSelectedCellExpandToUp
    {
        get { return GetValue<bool>(CanSelectedCellExpandToUpProperty); }
        private set { SetValue(CanSelectedCellExpandToUpProperty, value); }
    }

    /// <summary>Получает или задает значение, указывающее возможность расширения выбранной ячейки на экране вниз</summary>
    public bool CanSelectedCellExpandToDown
    {
        get { return GetValue<bool>(CanSelectedCellExpandToDownProperty); }
        private set { SetValue(CanSelectedCellExpandToDownProperty, value); }
    }

    /// <summary>Получает или задает значение, указывающее, является ли выбранная ячейка частью группы ячеек</summary>
    public bool IsSelectedCellGrouped
    {
        get { return GetValue<bool>(IsSelectedCellGroupedProperty); }
        private set { SetValue(IsSelectedCellGroupedProperty, value); }
    }

    /// <summary>Получает или задает развернутую на весь экран ячейку</summary>
    public VideoCellBaseViewModel? ExpandedCell
    {
        get { return GetValue<VideoCellBaseViewModel?>(ExpandedCellProperty); }
        protected set { SetValue(ExpandedCellProperty, value); }
    }

    /// <summary>
    /// Получает или задает объект контекста элемента пользовательского интерфейса.<br/>
    /// Обычно используется для определения, какая видеопанель является целью команды по горячим клавишам
    /// с учетом фокуса элемента интерфейса.
    /// </summary>
    public object? DataContextFocusedItem
    {
        get { return GetValue<object?>(DataContextFocusedItemProperty); }
        set { SetValue(DataContextFocusedItemProperty, value); }
    }

    /// <summary>
    /// Получает или задает модель представления панели управления бэкапами.
    /// </summary>
    public BackupArchiveViewModel? BackupArchiveViewModel
    {
        get { return GetValue<BackupArchiveViewModel?>(BackupArchiveViewModelProperty); }
        private set { SetValue(BackupArchiveViewModelProperty, value); }
    }

    /// <summary>Получает коллекцию моделей представления видеоячеек на экране.</summary>
    public ObservableViewModelCollection<VideoCellBaseViewModel, VideoCell> Cells { get; }

    /// <summary>Получает индекс развернутой ячейки</summary>
    public int ExpandedCellIndex
    {
        // This is -1 when nothing is expanded or the expanded view model is no longer in Cells. It
        // is re-raised in OnPropertyChanged whenever ExpandedCell changes, because it has no
        // backing property of its own.
        get { return Cells.IndexOf(ExpandedCell); }
    }

    /// <summary>Команда для добавления одной строки</summary>
    public Command AddRowCommand { get; }

    /// <summary>Команда для добавления одного столбца</summary>
    public Command AddColumnCommand { get; }

    /// <summary>Команда для удаления одной строки</summary>
    public Command RemoveRowCommand { get; }

    /// <summary>Команда для удаления одного столбца</summary>
    public Command RemoveColumnCommand { get; }

    /// <summary>Команда для развертывания ячейки на весь экран</summary>
    public Command<VideoCellBaseViewModel> ExpandCellCommand { get; }

    /// <summary>Команда для удаления видимой ячейки</summary>
    public Command<VideoCellBaseViewModel> RemoveCellCommand { get; }

    /// <summary>Команда для удаления выбранной видимой ячейки</summary>
    public Command RemoveSelectedCellCommand { get; }

    /// <summary>Команда для разделения ячеек</summary>
    public Command UngroupCellCommand { get; }

    /// <summary>Команда для объединения ячейки с ячейкой сверху</summary>
    public Command GroupUpCommand { get; }

    /// <summary>Команда для объединения ячейки с ячейкой снизу</summary>
    public Command GroupDownCommand { get; }

    /// <summary>Команда для объединения ячейки с ячейкой слева</summary>
    public Command GroupLeftCommand { get; }

    /// <summary>Команда для объединения ячейки с ячейкой справа</summary>
    public Command GroupRightCommand { get; }

    /// <summary>Получает значение, указывающее, имеется ли в панели ячейка, незанятая никаким потоком видео</summary>
    protected bool HasEmptyCell
    {
        // An empty cell is one whose Marker is null. CanAddChannelToVideoPanel uses this to decide
        // whether another stream fits.
        get { return VideoPanel.Cells.Any(c => c.Marker == null); }
    }

    /// <summary>Удаляет выбранную ячейку с видео</summary>
    /// <param name="cell">Ячейка, которая должна быть удалена</param>
    public void RemoveCell(VideoCellBaseViewModel cell)
    {
        // A view model that is no longer in Cells gives -1 and the call does nothing.
        int index = Cells.IndexOf(cell);
        if (index > -1)
        {
            // The cell is replaced by an empty one that keeps the old Glyphs, so its place in the
            // grid layout is kept. Replacing the model also replaces the view model at this index.
            VideoPanel.Cells[index] = VideoCell.Empty(VideoPanel.Cells[index].Glyphs);
            // Cells[index] is read again after the replacement because the old view model has been
            // removed from Cells. The empty cell at the same place becomes the selection.
            SelectedVideoCell = Cells[index];
        }
    }

    /// <summary>Удаляет выбранную ячейку с видео</summary>
    private void RemoveSelectedCell()
    {
        // The command is only enabled in edit mode and does not check the selection; a null
        // selection gives index -1 in RemoveCell, which does nothing.
        RemoveCell(SelectedVideoCell!);
    }

    /// <summary>
    /// Пытается добавить поток к первой свободной ячейке.<br />
    /// Если поток не видим <see cref="ServerChannelHelper.CanAddChannelInUserListNoAdam(IServerChannel)"/>,
    /// то операция добавления пропускается.
    /// </summary>
    /// <param name="channel">Поток для добавления</param>
    public bool TryAddChannelToVideoPanel(IServerChannel channel)
    {
        if (channel == null)
        {
            throw new ArgumentNullException(nameof(channel));
        }

        // Streams that this helper rejects are skipped with false rather than an exception, so
        // callers can try a whole list.
        if (!ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
        {
            return false;
        }

        // InsertCell reports the index of the cell that received the stream. A false result, for
        // example when no cell is free, leaves the selection unchanged.
        if (!VideoPanel.InsertCell(channel, out int index))
        {
            return false;
        }

        if (AreNewlyAddedIsSelected)
        {
            SelectedVideoCell = Cells[index];
        }

        return true;
    }

    /// <summary> Проверяет загруженные потоки и добавляет их в панель видео, если какие-то потоки ещё не добавлены</summary>
    public bool TryAddAbsentChannelsToVideoPanel(IReadOnlyList<IServerChannel> channels)
    {
        // Empty cells add a null marker to the set, and repeated markers collapse into one entry.
        // Only the streams whose marker is not already shown are passed on.
        HashSet<Marker> existingMarkers = new HashSet<Marker>(VideoPanel.Cells.Select(x => x.Marker));
        List<IServerChannel> absentChannels = channels.Where(x => !existingMarkers.Contains(x.Marker)).ToList();
        return TryAddChannelsToVideoPanel(absentChannels);
    }

    /// <summary>
    /// Добавляет потоки на видеопанель.<br/>
    /// Возвращает <see langword="true"/>, если вставлен хотя бы один поток.
    /// </summary>
    private bool TryAddChannelsToVideoPanel(IReadOnlyList<IServerChannel> channels)
    {
        int insertedIndex;
        // InsertCells returns how many streams were placed and reports through insertedIndex where
        // the selection should move.
        int count = VideoPanel.InsertCells(channels, out insertedIndex);
        // The selection moves only when insertedIndex is positive and the subclass has not turned
        // AreNewlyAddedIsSelected off.
        if (insertedIndex > 0 && AreNewlyAddedIsSelected)
        {
            SelectedVideoCell = Cells[insertedIndex];
        }

        // The result is true when at least one stream was placed, even if others did not fit.
        return count > 0;
    }

    /// <summary>Получает значение, указывающее, что вновь добавленные ячейки становятся <see cref="SelectedVideoCell"/></summary>
    protected virtual bool AreNewlyAddedIsSelected { get; } = true;

    /// <summary>
    /// Проверяет, возможно ли добавить поток на первую свободную ячейку.<br/>
    /// Если поток <see langword="null"/> или код администратора, тогда добавление
    /// потока невозможно
    /// </summary>
    public bool CanAddChannelToVideoPanel(IServerChannel? channel)
    {
        // A null stream or one with IsAdam set can never be added. Otherwise the result depends
        // only on whether a free cell exists, not on whether the stream is already shown.
        if (channel == null || channel.IsAdam)
        {
            return false;
        }

        return HasEmptyCell;
    }

    /// <summary>Проверяет, возможно ли добавить активный поток на первую свободную ячейку</summary>
    public bool CanAddActiveChannelToVideoPanel(IServerChannel? channel)
    {
        // The null-forgiving access relies on the short-circuit: CanAddChannelToVideoPanel returns
        // false for null, so IsEnabled is only read on a non-null stream.
        return CanAddChannelToVideoPanel(channel) &&
               channel!.IsEnabled;
    }

    /// <summary>
    /// Проверяет, возможно ли удалить поток из ячейки панели видео.<br/>
    /// Если потока в панели видео нет, метод возвращает <see langword="false"/>
    /// </summary>
    public bool CanRemoveChannelFromVideoPanel(IServerChannel? channel)
    {
        if (channel == null)
        {
            return false;
        }

        // Streams are matched by Marker, not by reference.
        return VideoPanel.Cells.Any(ch => ch.Marker == channel.Marker);
    }

    /// <summary>Удаляет поток из ячейки видеопанели, если сам поток находится в ячейках видеопанели</summary>
    /// <exception cref="ArgumentNullException">Вызывается, если значение <paramref name="channel"/> имеет значение null</exception>
    public void RemoveChannelFromVideoPanel(IServerChannel channel)
    {
        if (channel == null)
        {
            throw new ArgumentNullException(nameof(channel));
        }

        // Every cell with the stream's marker is cleared, not just the first one, so a stream
        // shown in several cells disappears from all of them.
        for (int i = 0; i < VideoPanel.Cells.Count; i++)
        {
            VideoCell ch = VideoPanel.Cells[i];
            // Null entries in the list are also replaced by empty cells during the same pass.
            if (ch == null || ch.Marker == channel.Marker)
            {
                // Unlike RemoveCell, this empty cell is created without the old Glyphs.
                VideoPanel.Cells[i] = VideoCell.Empty();
            }
        }
    }

    /// <summary>
    /// Наблюдатель за изменением свойств данных. Является методом обратного вызова для событий изменения свойств.
    /// </summary>
    /// <param name="e">
    /// The <see cref="AdvancedPropertyChangedEventArgs"/> instance containing the event data.
    /// </param>
    /// <remarks>
    /// Важно вызвать базовый метод, чтобы Catel сообщал о правильном уведомлении об изменении состояния.
    /// </remarks>
    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        // Entering edit mode also closes the backup panel through OnEnterEditMode. Subclasses get
        // the hooks here instead of watching the property themselves.
        if (e.PropertyName == nameof(IsInEditMode))
        {
            if (IsInEditMode)
            {
                OnEnterEditMode();
            }
            else
            {
                OnExitEditMode();
            }
        }
        else if (e.PropertyName == nameof(ExpandedCell))
        {
            // Only the previously and newly expanded cells can change state, so only those two are
            // recomputed; a null on either side is ignored by UpdateCellIsExpanded.
            UpdateCellIsExpanded(e.OldValue as VideoCellBaseViewModel);
            UpdateCellIsExpanded(e.NewValue as VideoCellBaseViewModel);
            RaisePropertyChanged(nameof(ExpandedCellIndex));
        }
        else if (e.PropertyName == nameof(IsWindowActive))
        {
            foreach (VideoCellBaseViewModel cell in Cells)
            {
                cell.IsWindowActive = IsWindowActive;
            }
        }
        else if (e.PropertyName == nameof(SelectedVideoCell))
        {
            // Every selection change recomputes the toolbar flags, so they always describe the
            // current selection.
            UpdateEditorProperties();

            // Убираем попап с другой ячейки
            if (e.OldValue is VideoCellViewModel oldCell)
            {
                oldCell.PtzPopupOpened = false;
            }
        }

        // The base call comes last, after the derived state has been updated.
        base.OnPropertyChanged(e);
    }

    /// <summary>
    /// Событие изменения коллекции видеоячеек.<br/>
    /// Обновляет признак развернутости у всех видеоячеек.
    /// </summary>
    private void Cells_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs? e)
    {
        // Any addition or removal can change the count from or to one, and a single cell is always
        // shown expanded, so every cell is recomputed rather than only the changed ones.
        foreach (VideoCellBaseViewModel cell in Cells)
        {
            UpdateCellIsExpanded(cell);
        }
    }

    /// <summary>Обновляет свойства видимой панели, которые указывают, возможности команд на панели инструментов, такие как раскрытие или группирование ячеек</summary>
    private void UpdateEditorProperties()
    {
        try
        {
            // A selection that is null or no longer in Cells gives -1. All five flags are then
            // cleared so the toolbar offers no grouping action.
            int index = SelectedVideoCell != null ? Cells.IndexOf(SelectedVideoCell) : -1;
            if (index < 0)
            {
                IsSelectedCellGrouped = false;
                CanSelectedCellExpandToUp = false;
                CanSelectedCellExpandToDown = false;
                CanSelectedCellExpandToLeft = false;
                CanSelectedCellExpandToRight = false;
                return;
            }

            CellGrid cellGrid = VideoPanel.CellGrid;

            // This uses the same index as Cells, relying on the one-to-one order between the view
            // models and the grid cells.
            GridCell cell = cellGrid.Cells[index];
            // A Group of 0 means the cell is not part of a group; any positive value means it is
            // merged.
            IsSelectedCellGrouped = cell.Group > 0;
            CanSelectedCellExpandToUp = cellGrid.CanCombineUp(cell);
            CanSelectedCellExpandToDown = cellGrid.CanCombineDown(cell);
            CanSelectedCellExpandToLeft = cellGrid.CanCombineLeft(cell);
            CanSelectedCellExpandToRight = cellGrid.CanCombineRight(cell);
        }
        catch (Exception ex)
        {
            // Exceptions are only written to the debug output. The flags then keep whatever values
            // they had before the failure.
            Debug.WriteLine("Exception in UpdateEditorProperties: {0}", ex.Message);
        }
    }

    /// <summary>Обновляет свойство <see cref="VideoCellBaseViewModel.IsExpanded"/> в модели представления видеоячейки</summary>
    private void UpdateCellIsExpanded(VideoCellBaseViewModel? cell)
    {
        if (cell == null)
        {
            return;
        }

        // Cells are matched by Marker, not by reference, so a recreated view model for the same
        // stream stays expanded.
        bool isExpanded = cell.Marker == ExpandedCell?.Marker;
        bool hasOneCell = Cells != null && Cells!.Count == 1;
        // With exactly one cell in the panel, that cell is always expanded, whatever ExpandedCell
        // holds.
        cell.IsExpanded = isExpanded || hasOneCell;
    }

    protected virtual void OnEnterEditMode()
    {
        // The backup panel is closed as soon as editing starts.
        CloseBackup();
    }

    /// <summary>
    /// Режим редактирования отключен.<br />
    /// Вызывается, когда свойство <see cref="IsInEditMode"/> становится false
    /// </summary>
    protected virtual void OnExitEditMode()
    {
    }

    /// <summary>
    /// Удаляет модели представления видеоячеек после того, как видеоячейки были удалены из <see cref="Cells"/>.<br/>
    /// Модели представления управляют собственным временем жизни, и поэтому требуют освобождения ресурсов.<br/>
    /// Все модели представления получают вызов метода <see cref="IViewModel.CancelAsync"/> и <see cref="IViewModel.CloseAsync"/>.
    /// </summary>
    protected virtual void DeleteVideoCellViewModels(IEnumerable<VideoCellBaseViewModel> deletedVideoCellsViewModels)
    {
        foreach (VideoCellBaseViewModel cell in deletedVideoCellsViewModels)
        {
            cell.Destroy();
        }
    }

    /// <summary>
    /// Создает модели представления видеоячеек для последующего добавления в <see cref="Cells"/>.<br />
    /// </summary>
    protected IReadOnlyList<VideoCellBaseViewModel> CreateVideoCellsViewModelsInternal(IEnumerable<VideoCell> newVideoCells)
    {
        // The sequence is materialised once, so the abstract factory receives a list and it is not
        // enumerated twice.
        VideoCell[] videoCells = newVideoCells as VideoCell[] ?? newVideoCells.ToArray();
        IReadOnlyList<VideoCellBaseViewModel> result = CreateVideoCellsViewModels(videoCells);
        foreach (VideoCellBaseViewModel cell in result)
        {
            cell.IsWindowActive = IsWindowActive;
        }
        // Stub view models for empty cells are created and returned but never reported in
        // CellViewModelsCreated.
        RaiseVideoCellsCreated(result.Where(IsNotCellEmpty).ToArray());
        return result;
    }

    /// <summary>Создать список экземпляров <see cref="VideoCellBaseViewModel"/> для указанных параметров <see cref="VideoCell"/></summary>
    /// <param name="newVideoCells">Экземпляры <see cref="VideoCell"/>, для которых необходимо созданить экземпляры <see cref="VideoCellBaseViewModel"/></param>
    /// <returns>Список экземпляров <see cref="VideoCellBaseViewModel"/></returns>
    protected abstract IReadOnlyList<VideoCellBaseViewModel> CreateVideoCellsViewModels(IReadOnlyList<VideoCell> newVideoCells);

    /// <summary>
    /// Удаляет модели представления видеоячеек после того, как видеоячейки были удалены из <see cref="Cells"/>.<br/>
    /// Модели представления управляют собственным временем жизни, и поэтому требуют освобождения ресурсов.<br/>
    /// Все модели представления получают вызов метода <see cref="IViewModel.CancelAsync"/> и <see cref="IViewModel.CloseAsync"/>.
    /// </summary>
    protected void DeleteVideoCellViewModelsInternal(IEnumerable<VideoCellBaseViewModel> deletedVideoCellsViewModels)
    {
        VideoCellBaseViewModel[] videoCells = deletedVideoCellsViewModels as VideoCellBaseViewModel[] ?? deletedVideoCellsViewModels.ToArray();
        // The view models are destroyed before listeners hear about them, so CellViewModelsRemoved
        // handlers receive instances that are already destroyed.
        DeleteVideoCellViewModels(videoCells);
        VideoCellBaseViewModel[] videoCellBaseViewModels = videoCells.Where(IsNotCellEmpty).ToArray();
        // If every removed view model was a stub, no removal event is raised at all.
        if(videoCellBaseViewModels.Length<1)
        {
            return;
        }
        RaiseVideoCellsRemoved(videoCellBaseViewModels);
    }

    /// <inheritdoc/>
    protected override async Task CloseAsync()
    {
        // The backup panel is awaited and cleared before the cell view models are torn down.
        if (this.BackupArchiveViewModel != null)
        {
            await this.BackupArchiveViewModel.CancelAndCloseViewModelAsync();
            this.BackupArchiveViewModel = null;
        }

        HotKeysCommandsProvider.HotKeyPressed -= OnHotKeyPressed;
        HotKeysCommandsProvider.HotKeyReleased -= OnHotKeyReleased;
        Cells.CollectionChanged -= Cells_CollectionChanged;
        // The collection is disposed first so it stops following VideoPanel.Cells; the view models
        // it still holds are then destroyed here, because no removal callback runs for them.
        Cells.Dispose();
        foreach (IViewModel cell in Cells)
        {
            cell.Destroy();
        }

        await base.CloseAsync();
    }

    /// <summary>Создает событие <see cref="CellViewModelsCreated"/> с указанными моделями представления видеоячеек</summary>
    protected void RaiseVideoCellsCreated(params VideoCellBaseViewModel[] videoCellBaseViewModels)
    {
        CellViewModelsCreated?.Invoke(this, videoCellBaseViewModels);
    }

    /// <summary>Создает событие <see cref="CellViewModelsRemoved"/> с указанными моделями представления видеоячеек</summary>
    protected void RaiseVideoCellsRemoved(params VideoCellBaseViewModel[] videoCellBaseViewModels)
    {
        CellViewModelsRemoved?.Invoke(this, videoCellBaseViewModels);
    }

    /// <summary>Указывает, является ли ячейка <see cref="VideoCellBaseViewModel"/> непустой ячейкой</summary>
    private static bool IsNotCellEmpty(VideoCellBaseViewModel cellViewModel)
    {
        return !(cellViewModel is VideoCellStubViewModel);
    }

    /// <summary>Объединяет ячейку с ячейкой справа или слева</summary>
    /// <param name="toLeft">Значение <see langword="true"/> указывает, что ячейка должна быть объединена с ячейкой слева;
    /// значение <see langword="false"/> указывает, что ячейка должна быть объединена с ячейкой справа</param>
    private void CombineSelectedCellHorizontally(bool toLeft)
    {
        int index = Cells.IndexOf(SelectedVideoCell);
        // Merging can change which index represents the combined cell. The returned index is used,
        // and the view model is read again from Cells.
        int newIndex = VideoPanel.CombineCellHorizontally(index, toLeft);
        SelectedVideoCell = Cells[newIndex];
        UpdateEditorProperties();
    }

    /// <summary>Объединяет ячейку с ячейкой сверху или снизу</summary>
    /// <param name="toTop">Значение <see langword="true"/> указывает, что ячейка должна быть объединена с ячейкой сверху;
    /// значение <see langword="false"/> указывает, что ячейка должна быть объединена с ячейкой снизу</param>
    private void CombineSelectedCellVertically(bool toTop)
    {
        int index = Cells.IndexOf(SelectedVideoCell);
        int newIndex = VideoPanel.CombineCellVertically(index, toTop);
        SelectedVideoCell = Cells[newIndex];
        UpdateEditorProperties();
    }

    private void BreakSelectedCellsGroup()
    {
        int index = Cells.IndexOf(SelectedVideoCell);
        // After the group is broken, the view model at the same index is read again, because the
        // cells at that position may have been replaced.
        VideoPanel.RemoveGroup(index);
        SelectedVideoCell = Cells[index];
        UpdateEditorProperties();
    }

    /// <summary>
    /// Проверяет, возможно ли удалить ячейку.<br/>
    /// Удаление ячейки (превращение ячейки в пустую) возможно только в режиме редактирования
    /// </summary>
    private bool CanRemoveCell(VideoCellBaseViewModel? cell)
    {
        // The cell argument is ignored; the only condition is edit mode.
        return IsInEditMode;
    }

    /// <summary>
    /// Проверяет, возможно ли удалить выбранную ячейку.<br/>
    /// Удаление ячейки (превращение ячейки в пустую) возможно только для выбранной ячейки в режиме редактирования
    /// </summary>
    private bool CanRemoveSelectedCell()
    {
        return CanRemoveCell(SelectedVideoCell);
    }

    /// <summary>
    /// Проверяет, возможно ли добавить строку.<br/>
    /// Добавление строки возможно, если количество строк не превышает максимального значения
    /// </summary>
    private bool CanAddRow()
    {
        // With the default MaxRows of 16, a grid that is 16 rows high disables adding. Subclasses
        // can lower or raise the limit.
        return VideoPanel.CellGrid.GridHeight < this.MaxRows;
    }

    /// <summary>Получает максимальное количество строк в видеопанели</summary>
    protected virtual int MaxRows { get; } = 16;

    /// <summary>
    /// Проверяет, возможно ли удалить строку.<br/>
    /// Удаление строки возможно, если количество строк больше минимального значения
    /// </summary>
    private bool CanRemoveRow()
    {
        // A grid always keeps at least one row; at one row, removing is disabled.
        return VideoPanel.CellGrid.GridHeight > 1;
    }

    /// <summary>
    /// Проверяет, возможно ли добавить столбец.<br/>
    /// Добавление столбца возможно, если количество столбцов не превышает максимального значения
    /// </summary>
    private bool CanAddColumn()
    {
        return VideoPanel.CellGrid.GridWidth < this.MaxColumns;
    }

    /// <summary>Получает максимальное количество колонок в видеопанели</summary>
    protected virtual int MaxColumns { get; } = 16;

    /// <summary>
    /// Проверяет, возможно ли удалить столбец.<br/>
    /// Удаление столбца возможно, если количество столбцов больше минимального значения
    /// </summary>
    private bool CanRemoveColumn()
    {
        // A grid always keeps at least one column; at one column, removing is disabled.
        return VideoPanel.CellGrid.GridWidth > 1;
    }

    /// <summary>Добавляет в ячейную сетку одну строку ячеек</summary>
    protected virtual void AddRow()
    {
        VideoPanel.AddGridRow();
        UpdateEditorProperties();
        // Adding a row can make removing possible again, so the opposite command re-queries its
        // state.
        RemoveRowCommand?.RaiseCanExecuteChanged();
    }

    /// <summary>Удаляет одну строку ячеек из сетки</summary>
    protected virtual void RemoveRow()
    {
        VideoPanel.RemoveGridRow();
        UpdateEditorProperties();
        // Removing a row can bring the height back under MaxRows, so the add command re-queries
        // its state.
        AddRowCommand?.RaiseCanExecuteChanged();
    }

    /// <summary>Добавляет в ячейную сетку одну колонку ячеек</summary>
    protected virtual void AddColumn()
    {
        VideoPanel.AddGridColumn();
        UpdateEditorProperties();
        RemoveColumnCommand?.RaiseCanExecuteChanged();
    }

    /// <summary>Удаляет одну колонку ячеек из сетки</summary>
    protected virtual void RemoveColumn()
    {
        VideoPanel.RemoveGridColumn();
        UpdateEditorProperties();
        AddColumnCommand?.RaiseCanExecuteChanged();
    }

    /// <summary>Раскрывает ячейку на полный экран, если ячейка была указана явно, и сворачивает ячейку из полного экрана, если ячейка уже была раскрыта</summary>
    private void ExpandCell(VideoCellBaseViewModel? cell)
    {
        // This works as a toggle by Marker: expanding the cell that is already expanded, or
        // passing null, collapses back to the grid. The cell also becomes the selection in both
        // cases.
        ExpandedCell = cell?.Marker == ExpandedCell?.Marker ? null : cell;
        SelectedVideoCell = cell;

        // Убираем попап с панели
        if (SelectedVideoCell is VideoCellViewModel cellModel)
        {
            cellModel.PtzPopupOpened = false;
        }
    }

    /// <summary>Проверяет, возможно ли раскрыть ячейку на полный экран</summary>
    private bool CanExpandCell(VideoCellBaseViewModel? cell)
    {
        // Full-screen expansion is blocked in edit mode so the grid stays visible while it is
        // being edited.
        return !IsInEditMode;
    }

    /// <summary>
    /// Метод обрабатывет сочетания горячих клавиш для выполнения действий в видеоячейках
    /// </summary>
    private void OnHotKeyPressed(object? sender, HotKeyEventArgs e)
    {
        // Hotkeys are ignored until a focused item is known.
        if (DataContextFocusedItem is null)
        {
            return;
        }

        // When focus is on a cell, only the panel whose selected cell is that same instance
        // reacts. Focus on any non-cell item lets the panel handle the key.
        if (DataContextFocusedItem is VideoCellBaseViewModel cellModel && !ReferenceEquals(this.SelectedVideoCell, cellModel))
        {
            return;
        }

        ProcessCommonHotKeystrokes(e);
        ProcessOtherHotKeystrokes(e);
    }

    protected virtual void ProcessCommonHotKeystrokes(HotKeyEventArgs e)
    {
        if (e.CommandName == HotKeys.ScreenShot)
        {
            // Each action goes to the selected cell only and is skipped when nothing is selected.
            SelectedVideoCell?.SaveFrameSnapshotCommand.Execute(null);
        }
        else if (e.CommandName == HotKeys.PlayStopSound)
        {
            SelectedVideoCell?.StartAudioCommand.Execute(null);
        }
        else if (e.CommandName == HotKeys.NextSpeed)
        {
            SelectedVideoCell?.NextSpeed();
        }
        else if (e.CommandName == HotKeys.PreviousSpeed)
        {
            SelectedVideoCell?.PreviousSpeed();
        }
        else if (e.CommandName == HotKeys.PlayStopForwardVideo)
        {
            SelectedVideoCell?.PlayForward();
        }
        else if (e.CommandName == HotKeys.PlayStopBackwardVideo)
        {
            SelectedVideoCell?.PlayBackward();
        }
    }

    protected virtual void ProcessOtherHotKeystrokes(HotKeyEventArgs e)
    {
        // The expand hotkey obeys the same rule as the command, so it does nothing in edit mode.
        if (e.CommandName == HotKeys.ExpandCell && CanExpandCell(SelectedVideoCell))
        {
            ExpandCell(SelectedVideoCell);
        }
    }

    /// <summary>
    /// Метод обрабатывет отпускание горячих клавиш для выполнения действий в видеоячейках
    /// </summary>
    protected virtual void OnHotKeyReleased(HotKeyEventArgs e)
    {

    }

    private void OnHotKeyReleased(object? sender, HotKeyEventArgs e)
    {
        // Key releases are passed to subclasses only while the window is active. Key presses are
        // filtered by focus instead, in OnHotKeyPressed.
        if (!IsWindowActive)
        {
            return;
        }

        OnHotKeyReleased(e);
    }

    protected VideoCellBaseViewModel CreateArchiveVideoCellViewModel(VideoCell videoCell)
    {
        // A cell without a marker gets a stub view model; stubs are left out of the created and
        // removed events.
        if (videoCell.Marker is null)
        {
            return ViewModelFactory.CreateViewModel<VideoCellStubViewModel>(videoCell);
        }

        ArchiveVideoCellViewModel viewModel = ViewModelFactory.CreateViewModel<ArchiveVideoCellViewModel>(videoCell);
        // Each archive cell gets its own command, which opens the backup panel on this panel
        // rather than inside the cell.
        viewModel.ShowBackupCommand = new Command<ShowBackupArgs>(ShowBackup);
        // Its close empties the cell in edit mode, as the live cell's does.
        viewModel.CloseButtonClickCommand = new Command(() => { if (CanRemoveCell(viewModel)) RemoveCell(viewModel); });
        return viewModel;
    }

    private void ShowBackup(ShowBackupArgs arg)
    {
        // The previous backup panel is asked to close without waiting, and the new one replaces it
        // straight away, so only one is referenced at a time.
        this.BackupArchiveViewModel?.CancelAndCloseViewModelAsync();

        // CloseBackup is passed in so the backup panel can clear this property when it closes
        // itself.
        this.BackupArchiveViewModel = ViewModelFactory.CreateViewModel<BackupArchiveViewModel>(new BackupArchiveViewModel.Args(
            arg.ChannelId, arg.Range, CloseBackup));
    }

    private void CloseBackup()
    {
        // Closing is started without waiting; the property is cleared at once so the view drops
        // the panel, and its cell if it was expanded.
        if (ExpandedCell == BackupArchiveViewModel?.CellViewModel)
            ExpandedCell = null;
        this.BackupArchiveViewModel?.CancelAndCloseViewModelAsync();
        this.BackupArchiveViewModel = null;
    }

    /// <summary>Получает фабрику моделей представления.</summary>
    protected IViewModelFactory ViewModelFactory { get; }

    /// <summary>Получает источник команд, выполняемых по горячим клавишам</summary>
    private IHotKeysCommandsProvider HotKeysCommandsProvider { get; }
}
