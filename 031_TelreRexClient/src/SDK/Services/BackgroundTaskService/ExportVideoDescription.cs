namespace TelreRex.Client.SDK.Services.BackgroundTaskService
{
    /// <summary>
    /// What a video export exports: the channel and the interval, under a title.
    /// </summary>
    public sealed class ExportVideoDescription(string title, string channelName, DateTime? startTime, DateTime? endTime)
    {
        public string Title { get; } = title ?? string.Empty;

        public string ChannelName { get; } = channelName ?? string.Empty;

        public DateTime? StartTime { get; } = startTime;

        public DateTime? EndTime { get; } = endTime;

        public override string ToString() => $"{ChannelName} {StartTime:g} - {EndTime:g}";
    }
}
