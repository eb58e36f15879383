using System.IO;
using System.Text;
using TelreRex.Client;
using TelreRex.UICommon;

namespace TelreRex.Reports.DeviceActivity;

/// <summary>
/// Writes one channel's device activity as a semicolon-separated CSV: the zones' shares, then one
/// row an interval.
/// </summary>
public class DeviceActivityCsvExport : IEventsExport
{
    private readonly DeviceActivityChannelReportModel _model;
    private readonly string _channelName;

    public DeviceActivityCsvExport(DeviceActivityChannelReportModel model, string channelName)
    {
        _model = model ?? throw new ArgumentNullException(nameof(model));
        _channelName = channelName ?? string.Empty;
    }

    public Task SaveAsync(string filePath, CancellationToken cancellationToken, ImageFileFormat imageFormat)
    {
        var sb = new StringBuilder();
        sb.AppendLine($"Канал;{_channelName}");
        sb.AppendLine("Зона;Активность;Бездействие");
        foreach (var zone in _model.ZonesActivities)
        {
            sb.AppendLine($"{zone.Title};{zone.Active};{zone.NonActive}");
        }

        sb.AppendLine("Зона;Начало;Конец;Активность");
        foreach (var interval in _model.Intervals)
        {
            var zone = _model.ZonesActivities.FirstOrDefault(x => x.Id == interval.ZoneId);
            sb.AppendLine($"{zone?.Title ?? (interval.ZoneId + 1).ToString()};{interval.StartDateTime};{interval.EndDateTime};{interval.Activity}");
        }

        File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);
        return Task.CompletedTask;
    }
}
