/*
 * Drives an archive video panel grid: it builds archive cell view models from the panel's video
 * cells, switches edit mode, routes hotkeys and accepts drag-and-drop. DragOver only picks the
 * allowed effect for channels, cells already in the grid, sensors in edit mode and folders. Drop
 * then acts on the same data types: it swaps cells, replaces a cell with a new channel, moves or
 * copies a sensor glyph, or adds a folder's channels. Drop reads the Effects value chosen in
 * DragOver to tell a sensor move from a copy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Catel.Data;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client.SDK;
using TelreRex.UICommon;
using TelreRex.Client.SDK.GamePad;
using TelreRex.Client.Models;

namespace TelreRex.Client.ViewModels
{
    public sealed class ArchiveViewPresentationViewModel : VideoPanelBaseViewModel, IDropTarget
    {
        public static readonly PropertyData SelectedCellsProperty = RegisterProperty<ArchiveViewPresentationViewModel, ObservableCollection<VideoCellBaseViewModel>>(x => x.SelectedCells);

        public ObservableCollection<VideoCellBaseViewModel> SelectedCells
        {
            get => GetValue<ObservableCollection<VideoCellBaseViewModel>>(SelectedCellsProperty);
            set => SetValue(SelectedCellsProperty, value);
        }

        /// <summary>
        /// Overrides the base grid limits so this panel uses at most 4 rows and 4 columns.
        /// </summary>
        protected override int MaxRows { get; } = 4;

        protected override int MaxColumns { get; } = 4;

        public ArchiveViewPresentationViewModel(
            VideoPanel videoPanel,
            IViewModelFactory viewModelFactory,
            IHotKeysCommandsProvider hotKeysCommandsProvider,
            IJoystick joystick)
            : base(videoPanel, viewModelFactory, hotKeysCommandsProvider, joystick)
        {
        }

        protected override void OnEnterEditMode()
        {
            base.OnEnterEditMode();

            // ToList takes a snapshot, so the loop does not enumerate Cells directly while each
            // export panel is closed.
            foreach (var cell in Cells.OfType<ArchiveVideoCellViewModel>().ToList())
            {
                cell.CloseExportPanel();
            }
        }

        protected override void OnExitEditMode()
        {
            base.OnExitEditMode();
            
            // Leaving edit mode with nothing selected selects the first cell; with no cells,
            // FirstOrDefault sets the selection to null.
            if (Cells.All(x => !x.IsSelected))
            {
                SelectedVideoCell = Cells.FirstOrDefault();
            }
        }

        public void SwitchEditMode(bool isInEditMode)
        {
            // Returning early on an unchanged value keeps ExpandedCell as it is when the mode does
            // not actually change.
            if (IsInEditMode == isInEditMode)
            {
                return;
            }

            IsInEditMode = isInEditMode;
            ExpandedCell = null;
        }

        protected override IReadOnlyList<VideoCellBaseViewModel> CreateVideoCellsViewModels(IReadOnlyList<VideoCell> videoCells)
        {
            // Every model cell gets an archive cell view model, in the same order, so grid indexes
            // match VideoPanel.Cells.
            return videoCells.Select(CreateArchiveVideoCellViewModel).ToArray();
        }

        #region IDropTarget

        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            dropInfo.DropTargetAdorner = typeof(DropTargetVideoCellHighlightAdorner);
            // None is the default, so any data not matched below cannot be dropped.
            dropInfo.Effects = DragDropEffects.None;

            // Channel from ChannelsTreeView
            var serverChannel = dropInfo.Data as IServerChannel;
            if (serverChannel is not null && ServerChannelHelper.CanAddChannelInUserListNoAdam(serverChannel))
            {
                dropInfo.Effects = DragDropEffects.Copy;
                return;
            }

            // Video cell from VideoPanel
            var videoCellModel = dropInfo.Data as VideoCellBaseViewModel;
            if (videoCellModel is not null)
            {
                var index = Cells.IndexOf(videoCellModel);
                // A cell that is not in this grid leaves the effect at None.
                if (index > -1)
                {
                    dropInfo.Effects = DragDropEffects.Move;
                    return;
                }
            }

            // Sensor from VideoCell
            else if (dropInfo.Data is SensorDragInfo && IsInEditMode)
            {
                if (dropInfo.TargetItem is ArchiveVideoCellViewModel)
                {
                    // Holding Ctrl copies the sensor; otherwise it is moved, and Drop removes it
                    // from its source.
                    dropInfo.Effects = dropInfo.KeyStates.HasFlag(DragDropKeyStates.ControlKey)
                        ? DragDropEffects.Copy
                        : DragDropEffects.Move;
                    return;
                }
            }
            // Folder
            else if (dropInfo.Data is FolderStateInfo)
            {
                dropInfo.Effects = DragDropEffects.Copy;
            }
        }

        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            // The direct cast assumes every drop target is a cell view model in this grid.
            var targetCell = (VideoCellBaseViewModel)dropInfo.TargetItem;
            var indexOfTargetCell = Cells.IndexOf(targetCell);
            
            if (dropInfo.Data is VideoCellBaseViewModel droppedCell)
            {
                var indexOfDroppedCell = Cells.IndexOf(droppedCell);

                // Swapping positions reorders the grid, and raising SelectedVideoCell lets
                // bindings refresh the highlight.
                Cells.SwapItems(indexOfDroppedCell, indexOfTargetCell);
                RaisePropertyChanged(nameof(SelectedVideoCell));
                return;
            }

            if (dropInfo.Data is IServerChannel channel && ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
            {
                var newVideoCell = VideoCell.CreateNewFrom(targetCell.VideoCell, channel);
                // Replacing the model cell at the same index swaps in the new channel while
                // VideoCell.CreateNewFrom receives the old cell's settings.
                VideoPanel.Cells[indexOfTargetCell] = newVideoCell;
                return;
            }

            if (dropInfo.Data is SensorDragInfo sensorDragInfo)
            {
                // Only temperature sensors get a descriptor; for other sensor types the value
                // stays null when passed to AddGlyph.
                ArchiveTemperatureSensorGlyphDescriptor? glyphDescriptor = null;

                if (dropInfo.Data is TemperatureSensorDragInfo)
                {
                    glyphDescriptor = new ArchiveTemperatureSensorGlyphDescriptor(sensorDragInfo.Marker);
                }

                if (dropInfo.Effects == DragDropEffects.Move)
                {
                    // Removing from the source before adding to the target means a move never
                    // leaves the glyph in two cells.
                    sensorDragInfo.RemoveFromSource();
                }

                targetCell.VideoCell.AddGlyph(glyphDescriptor);
                
                return;
            }

            if (dropInfo.Data is FolderStateInfo folder)
            {
                // EnumerateAll walks the whole folder, and only channels that pass
                // CanAddChannelToVideoPanel are offered to the panel.
                IServerChannel[] channels = folder.EnumerateAll()
                    .OfType<IServerChannel>()
                    .Where(CanAddChannelToVideoPanel)
                    .ToArray();

                TryAddAbsentChannelsToVideoPanel(channels);
            }
        }

        #endregion

        protected override void ProcessCommonHotKeystrokes(HotKeyEventArgs e)
        {
            // Common hotkeys are ignored while the grid is being edited.
            if (IsInEditMode)
            {
                return;
            }

            if (SelectedVideoCell is VideoCellStubViewModel)
            {
                // When a stub is selected, selection moves to the first cell whose channel can
                // read the archive, or to null if none can, before the hotkey is handled.
                SelectedVideoCell = Cells.Where(x => x.Channel is not null).FirstOrDefault(x => x.Channel!.CanReadArchive);
                base.ProcessCommonHotKeystrokes(e);
            }
            else
            {
                base.ProcessCommonHotKeystrokes(e);
            }
        }
    }
}
