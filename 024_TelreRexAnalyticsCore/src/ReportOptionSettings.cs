/*
 * Report option types, with a base type and one unique-report marker.
 */
namespace TelreRex.Analytics.Core;

public abstract class ReportOptionSettings;

public class UniqueReportOption : ReportOptionSettings;
