/*
 * Keeps the child cell size of a virtualizing wrap panel matched to the image size held by the
 * FaceRecognitionViewModel in DataContext. The view model is cached when DataContext changes, and
 * its PropertyChanged event is watched. The panel reference comes in through the panel's own
 * Loaded handler. Whenever EventImageSizeWidth or EventImageSizeHeight changes, SetWidthHeight
 * copies both values to ChildWidth and ChildHeight.
 */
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
    private FaceRecognitionViewModel _viewModel = null!;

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
        if (_viewModel == null) return;
        // Removing the handler before adding it leaves only one subscription when the control
        // loads again, or when OnDataContextChanged has already subscribed.
        _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
        _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
        FaceVirtualizingWrapPanel = null!;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (DataContext == null) return;
        _viewModel = (FaceRecognitionViewModel)DataContext;
        _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
    }

    private void ViewModelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(_viewModel.EventImageSizeWidth) or nameof(_viewModel.EventImageSizeHeight))
        {
            SetWidthHeight(FaceVirtualizingWrapPanel);
        }
    }

    private void FrameworkElement_OnLoaded(object sender, RoutedEventArgs e)
    {
        // The sender is the panel itself. Its reference is stored for later size updates, and the
        // panel is sized right away.
        FaceVirtualizingWrapPanel = (VirtualizingWrapPanel)sender;
        SetWidthHeight(FaceVirtualizingWrapPanel);
    }

    void SetWidthHeight(VirtualizingWrapPanel panel)
    {
        if (DataContext == null)
        {
            _viewModel.LogError("FaceRecognitionListView.DataContext is null!");
            return;
        }

        if (panel == null)
        {
            _viewModel.LogError("FaceRecognitionListView.panel is null!");
            return;
        }

        // Read again from DataContext so the size comes from the current view model. For example,
        // an EventImageSizeWidth of 200 sets ChildWidth to 200.
        _viewModel = (FaceRecognitionViewModel)DataContext;
        panel.ChildWidth = _viewModel.EventImageSizeWidth;
        panel.ChildHeight = _viewModel.EventImageSizeHeight;
    }
}
