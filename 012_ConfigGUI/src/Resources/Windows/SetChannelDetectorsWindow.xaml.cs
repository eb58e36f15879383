using System.ComponentModel;
using System.Windows.Controls;
using ConfigGUI.Resources.Dialog;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Resources.Windows;

/// <summary>
/// The channel editor's choice of a detector module to add: the detectors that the server allows
/// for the channel, by name; Add (true) with one chosen, or Cancel (false).
/// </summary>
public partial class SetChannelDetectorsWindow : UserControl, IDialogWindow, INotifyPropertyChanged
{
    private DetectorItem? _selectedItem;

    public SetChannelDetectorsWindow(IReadOnlyList<AnalyticsDetectorType> detectors)
    {
        Detectors = detectors
            .Select(d => new DetectorItem(d, EnumHelper.AnalyticsDetectorTypeDescription(d)))
            .ToList();
        InitializeComponent();
        DataContext = this;
    }

    public IReadOnlyList<DetectorItem> Detectors { get; }

    public DetectorItem? SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedItem)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasSelection)));
        }
    }

    public bool HasSelection => SelectedItem != null;

    /// <summary>
    /// Read once the dialog has closed with true.
    /// </summary>
    public AnalyticsDetectorType SelectedDetector => SelectedItem!.Detector;

    public event PropertyChangedEventHandler? PropertyChanged;

    public sealed record DetectorItem(AnalyticsDetectorType Detector, string Title);
}
