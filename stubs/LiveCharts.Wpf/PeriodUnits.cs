// Stand-in for LiveCharts.Wpf (not served here): the unit of one step of a date axis.
namespace LiveCharts.Wpf;

public enum PeriodUnits
{
    Milliseconds,
    Seconds,
    Minutes,
    Hours,
    Days
}
