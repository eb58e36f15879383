/*
 * Drives an editable grid of video cells that responds to hot keys and drag-and-drop. The
 * constructor subscribes to the panel and its CellsModified event, and CloseAsync undoes both.
 * Entering edit mode turns archive cells back into live ones, clones the panel as a backup and
 * clears the modified flag. A later CellsModified sets the flag, which enables RestoreGridCommand,
 * and that command copies the backup back into the panel. Each cell's view model type is chosen
 * from its marker, and SwapCell switches a cell between live and archive in place while keeping
 * its position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.GamePad;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;
using TelreRex.UICommon.Helpers;

namespace TelreRex.VideoPanel.ViewModels
{
    /// <summary>
    /// Модель представления видеопанели
    /// </summary>
    public class VideoPanelViewModel : VideoPanelBaseViewModel, IDropTarget
    {
        #region Fields

        /// <summary>
        /// Backup taken by OnEnterEditMode after archive cells are swapped back; RestoreGrid copies
        /// it into the live panel.
        /// </summary>
        private TelreRex.Client.SDK.VideoPanel _originVideoPanel;
        /// <summary>
        /// Set by any CellsModified event and cleared when edit mode starts or after a restore; it
        /// is the sole condition for RestoreGridCommand.
        /// </summary>
        private bool _cellsWasModified;

        #endregion

        #region Commands

        /// <summary>
        /// Команда - сменить тип видео-ячейки
        /// </summary>
        public Command<VideoCellBaseViewModel> ChangeCellTypeCommand { get; }

        /// <summary>
        /// Команда - восстановить сетку
        /// </summary>
        public Command RestoreGridCommand { get; }

        #endregion

        #region Constructors

        public VideoPanelViewModel(TelreRex.Client.SDK.VideoPanel videoPanel, IViewModelFactory viewModelFactory, IHotKeysCommandsProvider hotKeysCommandsProvider,
            IJoystick joystick)
            : base(videoPanel, viewModelFactory, hotKeysCommandsProvider, joystick)
        {
            // The command parameter is the cell to toggle; SwapCell ignores cells that are not in
            // Cells.
            ChangeCellTypeCommand = new Command<VideoCellBaseViewModel>(SwapCell);
            // CanRestoreGrid is re-queried only when RaiseCanExecuteChanged is called, as the row
            // and column overrides below do.
            RestoreGridCommand = new Command(RestoreGrid, CanRestoreGrid);

            // Paired with Unsubscribe in CloseAsync, which also removes the CellsModified handler
            // added next.
            VideoPanel.Subscribe();
            VideoPanel.CellsModified += VideoPanel_CellsModified;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Можно ли восстановить сетку?
        /// </summary>
        private bool CanRestoreGrid()
        {
            // True only after the panel reported a change since edit mode was entered or since the
            // last restore.
            return _cellsWasModified;
        }

        /// <summary>
        /// Восстановить сетку из резеврной
        /// </summary>
        private void RestoreGrid()
        {
            // Copies the backup into the current panel instead of replacing it, so subscriptions
            // on VideoPanel stay in place; selection then resets to the first cell, or null if
            // there are none.
            VideoPanel.CopyFrom(_originVideoPanel);
            SelectedVideoCell = Cells.FirstOrDefault();
            _cellsWasModified = false;
        }

        /// <summary>
        /// Отлеживание изменений в ячейках
        /// </summary>
        private void VideoPanel_CellsModified(object sender, System.EventArgs e)
        {
            // Only raises the flag; the command's enabled state is refreshed elsewhere.
            _cellsWasModified = true;
        }

        /// <summary>
        /// Обработка других горячих клавиш
        /// </summary>
        protected override void ProcessOtherHotKeystrokes(HotKeyEventArgs e)
        {
            // Переключиться в PTZ режим для выбранной видео-ячейки
            if (e.CommandName == HotKeys.CellPtzModeSwitch)
            {
                // PTZ switching applies only to live video cells and is refused in edit mode;
                // stubs, archive and socket cells do nothing.
                if (SelectedVideoCell is VideoCellViewModel videoCell)
                {
                    if (!IsInEditMode)
                    {
                        videoCell.SwitchPtz();
                    }
                }
            }
            // Переключиться в режим архива для выбранной видео-ячейки
            else if (e.CommandName == HotKeys.ArchiveRealTime)
            {
                // Toggles the selected cell live/archive; a null or stub selection falls out of
                // SwapCell's checks without change.
                SwapCell(SelectedVideoCell);
            }
            // Ptz команды (продублированы для высокой скорости движения камерами PTZ в SDK, так как глобальные горячие
            // клавиши не дают достаточной скорости обработки)
            else if (e.CommandName == HotKeys.PtzControlUp ||
                     e.CommandName == HotKeys.PtzControlLeft ||
                     e.CommandName == HotKeys.PtzControlRight ||
                     e.CommandName == HotKeys.PtzControlDown)
            {
                // Arrow keys are simulated only for a stub cell, or for a live cell whose PTZ
                // popup is closed while no cell is expanded; an open popup or an expanded cell
                // suppresses them here.
                if (SelectedVideoCell is VideoCellStubViewModel || (SelectedVideoCell is VideoCellViewModel { PtzPopupOpened: false } && ExpandedCell == null))
                {
                    // The enclosing condition guarantees one of the four branches below replaces
                    // Key.None.
                    var key = Key.None;

                    if (e.CommandName == HotKeys.PtzControlUp)
                    {
                        key = Key.Up;
                    }
                    else if (e.CommandName == HotKeys.PtzControlDown)
                    {
                        key = Key.Down;
                    }
                    else if (e.CommandName == HotKeys.PtzControlLeft)
                    {
                        key = Key.Left;
                    }
                    else if (e.CommandName == HotKeys.PtzControlRight)
                    {
                        key = Key.Right;
                    }

                    KeySimulator.PressKey(key);
                }
            }
            
            // Runs for every command, including those handled above, so the base handling is never
            // skipped.
            base.ProcessOtherHotKeystrokes(e);
        }

        /// <summary>
        /// Создание модели видеоячеек на основе данных
        /// </summary>
        protected override IReadOnlyList<VideoCellBaseViewModel> CreateVideoCellsViewModels(IReadOnlyList<VideoCell> newVideoCells)
        {
            // Keeps one view model per data cell, in the same order, materialised so later
            // indexing matches.
            return newVideoCells.Select(CreateVideoCellViewModel).ToArray();
        }

        /// <summary>
        /// Попытаться добавить камеры из папки
        /// </summary>
        private void TryAddFolderToVideoPanel(FolderStateInfo folder)
        {
            // Folder contents are flattened first, then handed to the base class in one call.
            var cameras = new List<IServerChannel>();
            CollectCamerasFromFolder(folder, cameras);

            TryAddAbsentChannelsToVideoPanel(cameras);
        }

        /// <summary>
        /// Собрать камеры из папки
        /// </summary>
        /// <param name="folder">Папка</param>
        /// <param name="cameras">Камеры</param>
        private static void CollectCamerasFromFolder(FolderStateInfo folder, ICollection<IServerChannel> cameras)
        {
            // Depth-first walk: channels are taken in item order, subfolders are recursed into,
            // other item types are ignored; duplicates are not filtered here.
            foreach (var item in folder.Items)
            {
                if (item is IServerChannel camera)
                {
                    // Disabled channels and ones the helper rejects are skipped, the same helper
                    // check that DragOver and Drop apply to single channels.
                    if (camera.IsEnabled && ServerChannelHelper.CanAddChannelInUserListNoAdam(camera))
                    {
                        cameras.Add(camera);
                    }
                }
                else if (item is FolderStateInfo subFolder)
                {
                    CollectCamerasFromFolder(subFolder, cameras);
                }
            }
        }

        /// <summary>
        /// Создание модели видеоячейки на основе данных
        /// </summary>
        private VideoCellBaseViewModel CreateVideoCellViewModel(VideoCell videoCell)
        {
            // No marker yields a stub; an analytics marker yields a socket cell; anything else a
            // live video cell.
            if (videoCell.Marker == null)
            {
                return ViewModelFactory.CreateViewModel<VideoCellStubViewModel>(videoCell);
            }

            if (videoCell.Marker.IsAnalyticsVideoMarker())
            {
                return ViewModelFactory.CreateViewModel<SocketCellViewModel>(videoCell);
            }

            return ViewModelFactory.CreateViewModel<VideoCellViewModel>(videoCell);
        }

        /// <summary>
        /// Сменить тип видео ячейки (реальный / archive)
        /// </summary>
        private void SwapCell(VideoCellBaseViewModel viewModel)
        {
            try
            {
                // Проверка, есть ли в списке
                var index = Cells.IndexOf(viewModel);

                // Guards against view models not owned by this panel, including null.
                if (index == -1)
                {
                    return;
                }

                var videoCell = viewModel.VideoCell;
                VideoCellBaseViewModel newViewModel = null;

                // Замена вьюмодели
                if (viewModel is VideoCellViewModel)
                {
                    // Live becomes archive; archive goes back through CreateVideoCellViewModel, so
                    // it may come back as any type its marker selects. Stub and socket cells leave
                    // through the else branch unchanged.
                    newViewModel = CreateArchiveVideoCellViewModel(videoCell);
                }
                else if (viewModel is ArchiveVideoCellViewModel)
                {
                    newViewModel = CreateVideoCellViewModel(videoCell);
                }
                else
                {
                    return;
                }

                // The new view model is announced before it enters Cells, and the old one is
                // deleted only after it has been replaced at the same index.
                RaiseVideoCellsCreated(new[] { newViewModel });

                Cells[index] = newViewModel;
                DeleteVideoCellViewModelsInternal(new[] { viewModel });

                SelectedVideoCell = Cells[index];

                // В режиме развернутости меняем место расположения развернутой ячейки
                if (ExpandedCell != null && newViewModel != null && ExpandedCell.Marker == newViewModel.Marker)
                {
                    // When the expanded cell shows the same marker as the replaced one, the
                    // expanded view follows the new view model and selection moves with it.
                    ExpandedCell = newViewModel;
                    SelectedVideoCell = ExpandedCell;
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        protected override void OnEnterEditMode()
        {
            base.OnEnterEditMode();

            // ToList snapshots the archive cells because SwapCell replaces items in Cells during
            // the loop.
            var archiveVideoCells = Cells.OfType<ArchiveVideoCellViewModel>().ToList();

            foreach (var cell in archiveVideoCells)
            {
                SwapCell(cell);
            }

            // Создание резервной копии
            _originVideoPanel = VideoPanel.Clone();
            _cellsWasModified = false;

            ExpandedCell = null;
        }

        #endregion

        #region IDropTarget implementation

        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            // Effects start as None; the first matching data type below decides, and unmatched
            // data stays rejected.
            dropInfo.DropTargetAdorner = typeof(DropTargetVideoCellHighlightAdorner);
            dropInfo.Effects = DragDropEffects.None;

            // Server channels that pass the helper check are copied into a cell.
            if (dropInfo.Data is IServerChannel channel && ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
            {
                dropInfo.Effects = DragDropEffects.Copy;

                return;
            }

            if (dropInfo.Data is VideoCellBaseViewModel videoCell)
            {
                // Only cells already in this panel can be moved; a cell from another panel leaves
                // Effects as None.
                if (Cells.IndexOf(videoCell) > -1)
                {
                    dropInfo.Effects = DragDropEffects.Move;
                }

                return;
            }

            if (dropInfo.Data is PinDragInfo pinDragInfo)
            {
                if (IsInEditMode)
                {
                    // Pins are accepted only in edit mode; holding Ctrl copies, otherwise the pin
                    // moves.
                    dropInfo.Effects = dropInfo.KeyStates.HasFlag(DragDropKeyStates.ControlKey) ? DragDropEffects.Copy : DragDropEffects.Move;
                }

                return;
            }

            if (dropInfo.Data is FolderStateInfo)
            {
                // Folders are always accepted as a copy, regardless of edit mode.
                dropInfo.Effects = DragDropEffects.Copy;

                return;
            }

            if(dropInfo.Data is SensorDragInfo sensorDragInfo)
            {
                if (IsInEditMode)
                {
                    // Sensors follow the same rule as pins: edit mode only, Ctrl copies, otherwise
                    // move.
                    dropInfo.Effects = dropInfo.KeyStates.HasFlag(DragDropKeyStates.ControlKey) ? DragDropEffects.Copy : DragDropEffects.Move;
                }

                return;
            }
        }

        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            // Position of the target cell in the view model list; the channel and cell branches
            // both use it.
            var targetIndex = Cells.IndexOf((VideoCellBaseViewModel)dropInfo.TargetItem);

            // Если ячейка - просто сменить содержание
            if (dropInfo.Data is IServerChannel child && ServerChannelHelper.CanAddChannelInUserListNoAdam(child))
            {
                // Builds a new cell from the target cell and the channel and writes it into the
                // panel data, then selects the view model at the same index.
                var videoCell = VideoCell.CreateNewFrom(((VideoCellBaseViewModel)dropInfo.TargetItem).VideoCell, child);

                VideoPanel.Cells[targetIndex] = videoCell;
                SelectedVideoCell = Cells[targetIndex];

                return;
            }

            // Если в рамках одной видеопанели - обменять ячейки видеопанели местами
            if (dropInfo.Data is VideoCellBaseViewModel videoCellViewModel)
            {
                // Reordering within this panel: for source 0 and target 3, Cells.SwapItems
                // exchanges those two positions; a foreign cell or a drop onto itself does
                // nothing.
                var sourceIndex = Cells.IndexOf(videoCellViewModel);

                if (sourceIndex == -1)
                {
                    return;
                }

                if (sourceIndex == targetIndex)
                {
                    return;
                }

                Cells.SwapItems(sourceIndex, targetIndex);
                // Raised because the selected reference may be unchanged while its position moved.
                RaisePropertyChanged(nameof(SelectedVideoCell));

                return;
            }

            // Если метка - поместить в видео ячейку
            if (dropInfo.Data is PinDragInfo pinDragInfo)
            {
                PinGlyphDescriptor marker;

                // Out pins and in pins get different glyph descriptors built from the same marker.
                if (dropInfo.Data is OutPinDragInfo)
                {
                    marker = new OutPinGlyphDescriptor(pinDragInfo.Marker);
                }
                else
                {
                    marker = new InPinGlyphDescriptor(pinDragInfo.Marker);
                }

                // Move (no Ctrl in DragOver) removes the pin from its source before adding it
                // here; Copy leaves the source intact.
                if (dropInfo.Effects == DragDropEffects.Move)
                {
                    pinDragInfo.RemoveFromSource();
                }

                var targetCell = (VideoCellBaseViewModel)dropInfo.TargetItem;
                targetCell.VideoCell.AddGlyph(marker);

                return;
            }

            // Если датчик - поместить в видео ячейка
            if (dropInfo.Data is SensorDragInfo sensorDragInfo)
            {
                TemperatureSensorGlyphDescriptor marker = null;

                if (dropInfo.Data is TemperatureSensorDragInfo)
                {
                    marker = new TemperatureSensorGlyphDescriptor(sensorDragInfo.Marker);
                }
                
                // As with pins, a move removes the sensor from its source before the glyph is
                // added to the target cell.
                if (dropInfo.Effects == DragDropEffects.Move)
                {
                    sensorDragInfo.RemoveFromSource();
                }

                var targetCell = (VideoCellBaseViewModel)dropInfo.TargetItem;
                targetCell.VideoCell.AddGlyph(marker);

                return;
            }

            // Если папка - добавить все камеры в папке в видеопанель
            if (dropInfo.Data is FolderStateInfo folder)
            {
                // Every enabled, permitted channel in the folder tree is offered to the panel.
                TryAddFolderToVideoPanel(folder);
            }
        }

        #endregion

        #region Overrides of ViewModelBase

        /// <summary>Asynchronously cleans up all resources that are currently used by viewmodel.</summary>
        /// <returns>The <see cref="T:System.Threading.Tasks.Task" /> representing any asynchronous operation.</returns>
        protected override Task CloseAsync()
        {
            // Mirrors the constructor so the panel no longer calls back into a closed view model.
            VideoPanel.CellsModified -= VideoPanel_CellsModified;
            VideoPanel.Unsubscribe();

            return base.CloseAsync();
        }

        protected override void AddRow()
        {
            base.AddRow();
            // Changing the grid's size prompts the restore command to re-check the modified flag;
            // RemoveRow, AddColumn and RemoveColumn do the same.
            RestoreGridCommand.RaiseCanExecuteChanged();
        }

        protected override void RemoveRow()
        {
            base.RemoveRow();
            RestoreGridCommand.RaiseCanExecuteChanged();
        }

        protected override void AddColumn()
        {
            base.AddColumn();
            RestoreGridCommand.RaiseCanExecuteChanged();
        }

        protected override void RemoveColumn()
        {
            base.RemoveColumn();
            RestoreGridCommand.RaiseCanExecuteChanged();
        }
        #endregion
    }
}
