/*
 * Status snapshot of one channel. ID and name raise change notifications, while processors, source
 * statistics and working status are plain properties that notify nothing when replaced.
 */
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.EditChannelModules.Statistic;

public sealed class ChannelStatus : NotifyObject
{
    private int _channelID;
    private string _channelName;

    public int ChannelID
    {
        get => _channelID;
        set => RaisePropertyChanged(ref _channelID, value);
    }

    public string ChannelName
    {
        get => _channelName;
        set => RaisePropertyChanged(ref _channelName, value);
    }

    public ProcessorStatus[] Processors { get; set; }
    public SourceStatistics Source { get; set; }

    public WorkingStatus? WorkingStatus { get; set; }
    public string WorkingStatusDescription { get; set; }
}
