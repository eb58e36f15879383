/*
 * Catel user control for the change form, with a bindable CanEditEvents flag.
 */
using System.Windows;
using Catel.Windows.Controls;

namespace TelreRex.PersonCheckpoint.Views;

public partial class ChangePersonCheckpointView : UserControl
{
    public bool CanEditEvents
    {
        get => (bool)GetValue(CanEditEventsProperty);
        set => SetValue(CanEditEventsProperty, value);
    }

    /// <summary>
    /// When nothing sets or binds CanEditEvents, it reads true.
    /// </summary>
    public static readonly DependencyProperty CanEditEventsProperty =
        DependencyProperty.Register(nameof(CanEditEvents), typeof(bool), typeof(ChangePersonCheckpointView), new PropertyMetadata(true));

    public ChangePersonCheckpointView()
    {
        InitializeComponent();
    }
}
