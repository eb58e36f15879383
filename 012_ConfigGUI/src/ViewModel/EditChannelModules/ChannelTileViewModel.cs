/*
 * Holds the bindable state of one channel tile: name, enabled and selected flags, working status,
 * detector modules and options, plus command slots. These slots are assigned by whoever creates
 * the tile and stay null until then. Changes raise notifications through RaisePropertyChanged. The
 * Status setter fills in a missing error message for failed statuses before storing the value.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.EditChannelModules;

public sealed class ChannelTileViewModel : NotifyObject {

    /// <summary>
    /// ChannelIndex is fixed at construction, while ChannelViewIndex can be reassigned later.
    /// </summary>
    public ChannelTileViewModel(int channelIndex, int channelViewIndex)
    {
        ChannelIndex = channelIndex;
        ChannelViewIndex = channelViewIndex;
    }

    public string Name
    {
        get => _name;
        set => RaisePropertyChanged(ref _name, value);
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set => RaisePropertyChanged(ref _isEnabled, value);
    }

    public bool IsSelected
    {
        get => _isSelected;
        set => RaisePropertyChanged(ref _isSelected, value);
    }

    public WorkingStatusInfo Status
    {
        get => _status;
        set
        {
            // The incoming object itself is modified, so the caller's instance also gets the
            // message. A Failed status with an empty message and a Cause takes Cause.ToString();
            // with a null Cause the message stays null. Other statuses are stored unchanged.
            if(value is not null)
            {
                if (value.Status == WorkingStatus.Failed && string.IsNullOrEmpty(value.LastErrorMessage))
                {
                    value.LastErrorMessage = value.Cause?.ToString();
                }
            }
            RaisePropertyChanged(ref _status, value);
        }
    }

    public int ChannelIndex { get; }
    public int ChannelViewIndex { get; set; }
    public ObservableCollection<AnalyticsDetectorType> Modules { get; set; }
    public ObservableCollection<AnalyticsDetectorOption> Options { get; set; }

    public ICommand ActionCommand { get; set; }
    public ICommand DuplicateChannelCommand { get; set; }
    public ICommand RemoveCommand { get; set; }
    public ICommand EnableCommand { get; set; }
    public ICommand DisableCommand { get; set; }
    public ICommand SingleChannelSelectionCommand { get; set; }
    public ICommand MultipleChannelSelectionCommand { get; set; }

    /// <summary>
    /// Settable only during object initialization.
    /// </summary>
    public bool CanMultipleDuplicate { get; init; }

    private string _name;
    private bool _isEnabled;
    private bool _isSelected;
    private WorkingStatusInfo _status;

}
