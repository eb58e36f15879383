/*
 * Catel user control for finding checkpoint sessions, with two bindable layout settings: the size
 * of the event images and whether events are shown as a list.
 */
using System.Windows;
using Catel.Windows.Controls;

namespace TelreRex.PersonCheckpoint.Views;

public partial class FindPersonCheckpointsSessionsView : UserControl
{
    public int EventImageSize
    {
        get => (int)GetValue(EventImageSizeProperty);
        set => SetValue(EventImageSizeProperty, value);
    }
    
    public bool IsListMode
    {
        get => (bool)GetValue(IsListModeProperty);
        set => SetValue(IsListModeProperty, value);
    }

    /// <summary>
    /// When nothing binds EventImageSize, it is 200. No validation or change callback is
    /// registered.
    /// </summary>
    public static readonly DependencyProperty EventImageSizeProperty =
        DependencyProperty.Register(nameof(EventImageSize), typeof(int), typeof(FindPersonCheckpointsSessionsView), new PropertyMetadata(200));
    
    /// <summary>
    /// List mode is on by default in this view.
    /// </summary>
    public static readonly DependencyProperty IsListModeProperty =
        DependencyProperty.Register(nameof(IsListMode), typeof(bool), typeof(FindPersonCheckpointsSessionsView), new PropertyMetadata(true));

    public FindPersonCheckpointsSessionsView()
    {
        InitializeComponent();
    }
}
