/*
 * Catel user control with three bindable settings passed to the edited event's layout: image size,
 * list mode and whether events can be edited. Each setting is a plain dependency property with a
 * default value and no change callback.
 */
using System.Windows;
using Catel.Windows.Controls;

namespace TelreRex.PersonCheckpoint.Views;

/// <summary>
/// Представление события совпадений лиц, которое подвергается редактированию в заголовке
/// </summary>
public partial class PersonCheckpointChangingEventView : UserControl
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

    public bool CanEditEvents
    {
        get => (bool)GetValue(CanEditEventsProperty);
        set => SetValue(CanEditEventsProperty, value);
    }

    /// <summary>
    /// When nothing binds EventImageSize, it is 200.
    /// </summary>
    public static readonly DependencyProperty EventImageSizeProperty =
        DependencyProperty.Register(nameof(EventImageSize), typeof(int), typeof(PersonCheckpointChangingEventView), new PropertyMetadata(200));
    
    /// <summary>
    /// List mode is on by default, the same as in the sessions search view.
    /// </summary>
    public static readonly DependencyProperty IsListModeProperty =
        DependencyProperty.Register(nameof(IsListMode), typeof(bool), typeof(PersonCheckpointChangingEventView), new PropertyMetadata(true));
    
    /// <summary>
    /// Editing is allowed by default, so a parent has to bind false to turn it off.
    /// </summary>
    public static readonly DependencyProperty CanEditEventsProperty =
        DependencyProperty.Register(nameof(CanEditEvents), typeof(bool), typeof(PersonCheckpointChangingEventView), new PropertyMetadata(true));

    public PersonCheckpointChangingEventView()
    {
        InitializeComponent();
    }
}
