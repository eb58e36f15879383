/*
 * Registers a bindable SelectedEvent dependency property of type FaceDetectedEventViewModel. Its
 * default is null, and the constructor only loads the content defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using TelreRex.Client.ViewModels;

namespace TelreRex.EventFeed.Views;

public partial class LeftActualRecognitionPanel : UserControl
{
    /// <summary>
    /// Registered with this panel as the owner. The null default means no event is selected until
    /// one is bound.
    /// </summary>
    public static readonly DependencyProperty SelectedEventProperty =
        DependencyProperty.Register(
            nameof(SelectedEvent),
            typeof(FaceDetectedEventViewModel),
            typeof(LeftActualRecognitionPanel),
            new PropertyMetadata(null));

    public FaceDetectedEventViewModel SelectedEvent
    {
        get => (FaceDetectedEventViewModel)GetValue(SelectedEventProperty);
        set => SetValue(SelectedEventProperty, value);
    }

    public LeftActualRecognitionPanel()
    {
        InitializeComponent();
    }
}
