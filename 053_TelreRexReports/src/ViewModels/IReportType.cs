namespace TelreRex.Reports.ViewModels
{
    /// <summary>
    /// Marks the main view model of a report (the one a ReportItem names).
    /// </summary>
    public interface IReportType
    {
    }
}
