using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TelreRex.EventFeed.FaceRecognition.Helpers;
using TelreRex.EventFeed.ViewModels;
using TelreRex.UICommon.Panels;

namespace TelreRex.EventFeed.Views;

/// <summary>
/// Логика взаимодействия для FaceRecognitionListView.xaml
/// </summary>
public partial class FaceRecognitionListView : IFaceViewIdentifier
{
    /// <summary>
    /// Last view model taken from DataContext. OnUnloaded removes the PropertyChanged handler from
    /// whichever instance is held here.
    /// </summary>
    private FaceRecognitionViewModel _dt = null!;

    /// <summary>
    /// This is set only once the panel's Loaded handler runs, so tile sizes cannot be applied
    /// before then. It is cleared again on unload.
    /// </summary>
    private VirtualizingWrapPanel FaceVirtualizingWrapPanel { get; set; } = null!;

    public FaceRecognitionListView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (_dt == null) return;
        _dt.PropertyChanged -= DtOnPropertyChanged;
        _dt.PropertyChanged += DtOnPropertyChanged;
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        _dt.PropertyChanged -= DtOnPropertyChanged;
        FaceVirtualizingWrapPanel = null!;
    }

    /// <summary>
    /// A null DataContext is ignored and the previous view model stays. Any other type than
    /// FaceRecognitionViewModel makes the cast throw.
    /// </summary>
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (DataContext == null) return;
        _dt = (FaceRecognitionViewModel)DataContext;
        _dt.PropertyChanged += DtOnPropertyChanged;
    }

    /// <summary>
    /// Only the two tile-size properties resize the panel. Every other view model change is ignored
    /// here.
    /// </summary>
    private void DtOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(_dt.EventImageSizeWidth) or nameof(_dt.EventImageSizeHeight))
        {
            SetWidthHeight(FaceVirtualizingWrapPanel);
        }
    }

    /// <summary>
    /// The sender must be the VirtualizingWrapPanel, or the cast throws. The size is applied once
    /// here because later changes arrive only through PropertyChanged.
    /// </summary>
    private void FrameworkElement_OnLoaded(object sender, RoutedEventArgs e)
    {
        FaceVirtualizingWrapPanel = (VirtualizingWrapPanel)sender;
        SetWidthHeight(FaceVirtualizingWrapPanel);
    }

    /// <summary>
    /// Copies the view model's size onto every child of the panel. For example, width 160 and
    /// height 200 make each face tile 160 by 200.
    /// </summary>
    void SetWidthHeight(VirtualizingWrapPanel panel)
    {
        if (DataContext == null)
        {
            _dt.LogError("FaceRecognitionListView.DataContext is null!");
            return;
        }

        if (panel == null)
        {
            _dt.LogError("FaceRecognitionListView.panel is null!");
            return;
        }

        // DataContext is read again so the size always comes from the current view model, not an
        // earlier one.
        _dt = (FaceRecognitionViewModel)DataContext;
        panel.ChildWidth = _dt.EventImageSizeWidth;
        panel.ChildHeight = _dt.EventImageSizeHeight;
    }
}
