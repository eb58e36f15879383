/*
 * Wraps one video panel as a favorites entry whose ShowTime, in seconds, is reported to the owner
 * through the OnShowTimeChanged callback. It also serves as a drag source that carries itself as
 * the drag data.
 */
using Catel.Data;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client.SDK;

namespace TelreRex.VideoPanel.ViewModels;

internal class VideoPanelFavoritesItemViewModel : ViewModelBase, IDragSource
{
    public static readonly PropertyData ShowTimeProperty =
        RegisterProperty<VideoPanelFavoritesItemViewModel, int>(x => x.ShowTime, 0, OnShowTimePropertyChanged);

    public int ShowTime
    {
        get => GetValue<int>(ShowTimeProperty);
        set => SetValue(ShowTimeProperty, value);
    }

    public string VideoPanelID => VideoPanel.ID;

    public Client.SDK.VideoPanel VideoPanel { get; }

    public Action<VideoPanelFavoritesItemViewModel> OnShowTimeChanged { get; set; }

    public VideoPanelFavoritesItemViewModel(Client.SDK.VideoPanel videoPanel) =>
        VideoPanel = videoPanel ?? throw new ArgumentNullException(nameof(videoPanel));

    /// <summary>
    /// Catel calls this when ShowTime changes, so OnShowTimeChanged must be assigned first; a null
    /// callback here throws NullReferenceException.
    /// </summary>
    private static void OnShowTimePropertyChanged(VideoPanelFavoritesItemViewModel vm, AdvancedPropertyChangedEventArgs e) =>
        vm.OnShowTimeChanged(vm);

    /// <summary>
    /// Matches by ID only, so another VideoPanel instance with the same ID also matches; null never
    /// matches.
    /// </summary>
    public bool Match(Client.SDK.VideoPanel videoPanel)
    {
        if (videoPanel is null)
            return false;
        return VideoPanelID == videoPanel.ID;
    }

    void IDragSource.StartDrag(IDragInfo dragInfo)
    {
        // Copy and move are both allowed, and the drop target receives this item view model
        // itself.
        dragInfo.Effects = System.Windows.DragDropEffects.Copy | System.Windows.DragDropEffects.Move;
        dragInfo.Data = this;
    }

    bool IDragSource.CanStartDrag(IDragInfo dragInfo) => true;

    void IDragSource.Dropped(IDropInfo dropInfo)
    {
    }

    void IDragSource.DragDropOperationFinished(System.Windows.DragDropEffects operationResult, IDragInfo dragInfo)
    {
    }

    void IDragSource.DragCancelled()
    {
    }

    bool IDragSource.TryCatchOccurredException(Exception exception) => true;
}
