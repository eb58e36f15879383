/*
 * Declares three bindable dependency properties: SelectedEvent, a CodeEventViewModel that defaults
 * to null; EventsSize, an int that defaults to 0; and CompactView, a bool that defaults to false.
 * No code here reads them, and the constructor only loads the content defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using TelreRex.Client.ViewModels;

namespace TelreRex.EventFeed.Views;

public partial class RecognitionCodeEventView : UserControl
{
    public static readonly DependencyProperty SelectedEventProperty =
        DependencyProperty.Register(nameof(SelectedEvent), typeof(CodeEventViewModel), typeof(RecognitionCodeEventView), new PropertyMetadata(null));
    public CodeEventViewModel SelectedEvent
    {
        get => (CodeEventViewModel)GetValue(SelectedEventProperty);
        set => SetValue(SelectedEventProperty, value);
    }
    
    /// <summary>
    /// The default 0 is an int, which matches the registered type. A default of another type, such
    /// as 0L, would make the registration fail.
    /// </summary>
    public static readonly DependencyProperty EventsSizeProperty =
        DependencyProperty.Register(nameof(EventsSize), typeof(int), typeof(RecognitionCodeEventView), new PropertyMetadata(0));

    public int EventsSize
    {
        get => (int)GetValue(EventsSizeProperty);
        set => SetValue(EventsSizeProperty, value);
    }

    public static readonly DependencyProperty CompactViewProperty =
        DependencyProperty.Register(nameof(CompactView), typeof(bool), typeof(RecognitionCodeEventView), new PropertyMetadata(false));
    public bool CompactView
    {
        get => (bool)GetValue(CompactViewProperty);
        set => SetValue(CompactViewProperty, value);
    }
    
    public RecognitionCodeEventView()
    {
        InitializeComponent();
    }
}
