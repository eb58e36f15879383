/*
 * Declares three bindable properties on a user control (a float sample collection, an int count
 * and a float level); the constructor only loads the markup.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace ConfigGUI.View;

public partial class SoundViewer : UserControl
{
    /// <summary>
    /// Samples defaults to null, so readers must cope with having no collection until one is set.
    /// </summary>
    public static readonly DependencyProperty SamplesProperty = DependencyProperty.Register(
        "Samples", typeof(ObservableCollection<float>),
        typeof(SoundViewer), new PropertyMetadata(null));

    /// <summary>
    /// MaxCount defaults to 400; nothing here trims Samples to that count.
    /// </summary>
    public static readonly DependencyProperty MaxCountProperty = DependencyProperty.Register(
        "MaxCount", typeof(int),
        typeof(SoundViewer), new PropertyMetadata(400));

    /// <summary>
    /// The default must be the float 0f, because an int 0 would not match the registered type and
    /// registration would fail.
    /// </summary>
    public static readonly DependencyProperty SoundLevelProperty = DependencyProperty.Register(
        "SoundLevel", typeof(float),
        typeof(SoundViewer), new PropertyMetadata(0f));

    public ObservableCollection<float> Samples
    {
        get => (ObservableCollection<float>)GetValue(SamplesProperty);
        set => SetValue(SamplesProperty, value);
    }

    public int MaxCount
    {
        get => (int)GetValue(MaxCountProperty);
        set => SetValue(MaxCountProperty, value);
    }

    public float SoundLevel
    {
        get => (float)GetValue(SoundLevelProperty);
        set => SetValue(SoundLevelProperty, value);
    }

    public SoundViewer() => InitializeComponent();
}
