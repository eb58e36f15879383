using ConfigGUI.Model;
using ConfigGUI.Model.Data;

namespace ConfigGUI.ViewModel.EditChannelModules.Statistic;

/// <summary>
/// Turns a channel's status, as the server reports it, into the bindable status that the
/// statistics views show, named after the channel of the server's list.
/// </summary>
public static class ChannelStatusConverter
{
    public static ChannelStatus Convert(this TelreRex.Analytics.SDK.ChannelStatus status, ServerData serverData)
    {
        var cause = status.WorkingStatusInfo?.Cause;
        var source = status.Source?.SourceStatistics;
        return new ChannelStatus
        {
            ChannelID = status.AnalyticsChannelID,
            ChannelName = serverData.AnalyticsChannels.FirstOrDefault(channel => channel.Index == status.AnalyticsChannelID)?.Name!,
            Processors = (status.Processors ?? []).Select(processor => new ProcessorStatus
            {
                AverageProcessingTime = processor.AverageProcessingTime,
                ProcessedFrameCount = processor.ProcessedFrameCount,
                ProcessedFrameRate = processor.ProcessedFrameRate,
                PassedThroughFrameRate = processor.PassedThroughFrameRate,
                TotalFrameCount = processor.TotalFrameCount,
                DroppedFrameCount = processor.DroppedFrameCount,
                FrameWidth = processor.FrameWidth,
                FrameHeight = processor.FrameHeight,
                FPS = processor.FPS
            }).ToArray(),
            Source = source == null ? null! : new SourceStatistics
            {
                CountFrames = source.CountFrames,
                CountDisposedFrames = source.CountDisposedFrames,
                FramesInSecond = source.FramesInSecondFractional,
                SourceFramesInSecond = source.SourceFramesInSecond,
                AverageTimeDecoding = source.AverageTimeDecoding,
                CountReconnect = source.CountReconnect,
                RealTimeLag = source.RealTimeLag,
                CountQueue = source.CountQueue,
                FramesDroppedPerInterval = source.FramesDroppedPerInterval,
                HasDroppedFramesOnMultipleInterval = source.HasDroppedFramesOnMultipleInterval
            },
            WorkingStatus = status.WorkingStatusInfo?.Status,
            WorkingStatusDescription = cause is { } known && StatusDescriptionHelper.StatusDescriptionMapping.TryGetValue(known, out var text)
                ? text
                : status.LastError
        };
    }
}
