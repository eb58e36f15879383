using System.Windows.Data;
using System.Windows.Input;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Resources.Controls;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// The editor of a detector's own region (its Roi): it paints a copy of the mask on a CellGrid
/// over the video, and hands the mask to onApply only when the zone is applied.
/// </summary>
public sealed class AnalyzeAreaEditorViewModel : AnalyticsModuleCommonSettingsEditingBaseViewModel
{
    private readonly Action<byte[,]> _onApply;

    private BrushSize _brushSize = BrushSize.ThreeCell;
    public BrushSize BrushSize
    {
        get => _brushSize;
        set => RaisePropertyChanged(ref _brushSize, value);
    }

    public ICommand ClearAnalyzeAreaCommand { get; }

    public ICommand FillAnalyzeAreaCommand { get; }

    private CellGrid CellGrid { get; }

    public AnalyzeAreaEditorViewModel(byte[,] mask, bool showNeuroProcessMask, ImageSize imageSize,
        ISaveSettingsProvider saveSettingsProvider, Action onClose, Action<byte[,]> onApply)
        : base(imageSize, saveSettingsProvider, onClose)
    {
        _onApply = onApply;
        CellGrid = new CellGrid
        {
            ImageSize = new System.Windows.Size(ImageSize.Width, ImageSize.Height),
            ShowNeuroProcessMask = showNeuroProcessMask,
            ZoneMask = GeometryHelper.PrepareMask(mask)
        };
        BindingOperations.SetBinding(CellGrid, CellGrid.BrushSizeProperty, new Binding(nameof(BrushSize))
        {
            Source = this,
            Mode = BindingMode.TwoWay
        });
        AnalyticsModuleCommonViewModel.PluginContainer.Content = CellGrid;

        ClearAnalyzeAreaCommand = new CommandHandler(() => CellGrid.ZoneMask = GeometryHelper.ConstructMask(0));
        FillAnalyzeAreaCommand = new CommandHandler(() => CellGrid.ZoneMask = GeometryHelper.ConstructMask(1));
    }

    protected override void ImageSizeOnSizeChanged(object sender, EventArgs eventArgs)
        => CellGrid.ImageSize = new System.Windows.Size(ImageSize.Width, ImageSize.Height);

    /// <summary>
    /// The owner's onApply takes the mask and closes the editor itself.
    /// </summary>
    protected override void ApplyHandler() => _onApply(GeometryHelper.PrepareMaskBack(CellGrid.ZoneMask));

    public override void Dispose()
    {
        BindingOperations.ClearAllBindings(CellGrid);
        base.Dispose();
    }
}
