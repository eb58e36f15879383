namespace TelreRex.Analytics.Core.Protection;

/// <summary>
/// A licensed report of an engine, such as the unique-persons report: the type names the report.
/// </summary>
public readonly record struct AnalyticsReportOption(string Engine, Type ModuleType) : ILicensed;
