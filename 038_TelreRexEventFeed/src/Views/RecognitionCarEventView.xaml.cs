/*
 * Car event display control exposing three bindable values: the selected car number event, an
 * integer EventsSize and a compact-view flag. The code-behind only loads markup and stores these
 * values for bindings to read.
 */
using System.Windows;
using System.Windows.Controls;
using TelreRex.Client.ViewModels;

namespace TelreRex.EventFeed.Views;

public partial class RecognitionCarEventView : UserControl
{
    /// <summary>
    /// Typed as CarNumberEventViewModel with a null default, so no event is selected until a
    /// binding sets one.
    /// </summary>
    public static readonly DependencyProperty SelectedEventProperty =
        DependencyProperty.Register(nameof(SelectedEvent), typeof(CarNumberEventViewModel), typeof(RecognitionCarEventView),
            new PropertyMetadata(null));

    /// <summary>
    /// A plain int starting at 0 with no coercion or validation callback, so any value given is
    /// stored as is.
    /// </summary>
    public static readonly DependencyProperty EventsSizeProperty =
        DependencyProperty.Register(nameof(EventsSize), typeof(int), typeof(RecognitionCarEventView),
            new PropertyMetadata(0));

    /// <summary>
    /// No change callback is registered, so toggling it affects only what the markup binds to it.
    /// </summary>
    public static readonly DependencyProperty CompactViewProperty =
        DependencyProperty.Register(nameof(CompactView), typeof(bool), typeof(RecognitionCarEventView),
            new PropertyMetadata(false));

    public RecognitionCarEventView()
    {
        InitializeComponent();
    }

    public CarNumberEventViewModel? SelectedEvent
    {
        get => (CarNumberEventViewModel?) GetValue(SelectedEventProperty);
        set => SetValue(SelectedEventProperty, value);
    }

    public int EventsSize
    {
        get => (int)GetValue(EventsSizeProperty);
        set => SetValue(EventsSizeProperty, value);
    }

    public bool CompactView
    {
        get => (bool)GetValue(CompactViewProperty);
        set => SetValue(CompactViewProperty, value);
    }
}
