/*
 * Edits the channel's analytics processing mask on a cell grid. The constructor copies the stored
 * mask and builds a CellGrid from it. It binds the grid's brush size two-way to this view model
 * and its zoom state to the nearest ZoomBorder, then puts the grid into the plugin container. Fill
 * and Clear replace the whole grid mask. Apply converts the grid mask back, stores it in the
 * channel settings and closes.
 */
using System;
using System.Windows.Data;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Resources.Controls;
using ConfigGUI.Model;
using ConfigGUI.Model.Data;
using ConfigGUI.Utils;

namespace ConfigGUI.ViewModel.EditChannelModules.Module
{
		public sealed class AnalyticsModuleCommonSettingsZoneEditingViewModel:
			AnalyticsModuleCommonSettingsEditingBaseViewModel
		{
			private BrushSize _brushSize;
			public BrushSize BrushSize
			{
				get => _brushSize;
				set => RaisePropertyChanged(ref _brushSize, value);
			}
			
			/// <summary>
			/// Working copy of the stored mask. Because it is cloned in the constructor, grid edits
			/// reach ChannelInfo only through ApplyZone.
			/// </summary>
			private byte[,] _processMask;
			
			public System.Windows.Input.ICommand ApplyCommand { get; }

			public System.Windows.Input.ICommand ClearAnalyzeAreaCommand { get; }

			public System.Windows.Input.ICommand FillAnalyzeAreaCommand { get; }
			
			private CellGrid CellGrid { get; }

			public AnalyticsModuleCommonSettingsZoneEditingViewModel(ChannelInfo channelInfo, ImageSize imageSize,
				ISaveSettingsProvider saveSettingsProvider, Action onClose) : base(channelInfo, imageSize,
				saveSettingsProvider, onClose)
			{
				var analyticsSettings = ChannelInfo.AnalyticsChannel.Analytics;
				
				_processMask = analyticsSettings.General.ProcessMask?.Clone() as byte[,];
				BrushSize = BrushSize.ThreeCell;

				var grid = new CellGrid()
				{
					ImageSize = new System.Windows.Size(ImageSize.Width, ImageSize.Height),
					ShowNeuroProcessMask = analyticsSettings.Analyse.ClassRegion is RegionAnalyseType.FullFrame or RegionAnalyseType.FullFrameOnMotion
				};

				CellGrid = grid;

				// If PrepareMask throws on the stored mask, the grid starts from ConstructMask(1),
				// the same mask FillAnalyzeArea sets.
				try
				{
					CellGrid.ZoneMask = GeometryHelper.PrepareMask(_processMask);
				}
				catch
				{
					CellGrid.ZoneMask = GeometryHelper.ConstructMask(1);
				}
				
				var brushBinding = new Binding()
				{
					Source = this,
					Path = new System.Windows.PropertyPath(nameof(BrushSize)),
					Mode = BindingMode.TwoWay,
					UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
				};

				// FindAncestor resolves against the visual tree, so IsZoomActive follows the
				// nearest ZoomBorder only once the grid is placed inside one.
				var isActiveBinding = new Binding()
				{
					RelativeSource = new System.Windows.Data.RelativeSource
					{
						Mode = System.Windows.Data.RelativeSourceMode.FindAncestor,
						AncestorType = typeof(ZoomBorder),
						AncestorLevel = 1
					},
					Path = new System.Windows.PropertyPath(nameof(ZoomBorder.IsActive)),
					Mode = BindingMode.TwoWay
				};
				
				BindingOperations.SetBinding(CellGrid, CellGrid.BrushSizeProperty, brushBinding);
				BindingOperations.SetBinding(CellGrid, CellGrid.IsZoomActiveProperty, isActiveBinding);
				
				AnalyticsModuleCommonViewModel.PluginContainer.Content = CellGrid;
				
				ApplyCommand = new CommandHandler(ApplyZone);
				ClearAnalyzeAreaCommand = new CommandHandler(ClearAnalyzeArea);
				FillAnalyzeAreaCommand = new CommandHandler(FillAnalyzeArea);

			}

			public override void Dispose()
			{
				// Removes both bindings so the grid stops using this view model as a source once
				// the editor is disposed.
				BindingOperations.ClearAllBindings(CellGrid);
				
				base.Dispose();
			}

			protected override void ImageSizeOnSizeChanged(object sender, EventArgs eventArgs)
			{
				base.ImageSizeOnSizeChanged(sender, eventArgs);

				CellGrid.ImageSize =
					new System.Windows.Size(ImageSize.Width, ImageSize.Height);
			}

			private void FillAnalyzeArea()
			{
				CellGrid.ZoneMask = GeometryHelper.ConstructMask(1);
			}

			private void ClearAnalyzeArea()
			{
				CellGrid.ZoneMask = GeometryHelper.ConstructMask(0);
			}
			
			private void ApplyZone()
			{
				// Converts the edited grid mask back to stored form before it replaces the
				// channel's ProcessMask.
				_processMask = GeometryHelper.PrepareMaskBack(CellGrid.ZoneMask);
				
				ChannelInfo.AnalyticsChannel.Analytics.General.ProcessMask = _processMask;

				OnClose();
			}
		}
}
