/*
 * Bundles one channel's name with its general chart settings and three separate pie-chart models;
 * the auto-property setters raise no change notifications.
 */
using Catel;
using TelreRex.Client.SDK;

namespace TelreRex.Reports.Visitors.ViewModels;
public class ChannelProperties : NotifyObject
{
    public string? ChannelName { get; set; }

    public GeneralChartProperties GeneralChartProperties { get; set; }

    public PieChartProperties GenderChartProperties { get; set; }

    public PieChartProperties AgeChartProperties { get; set; }

    public PieChartProperties EmotionChartProperties { get; set; }
}
