/*
 * Serializable exception for a missing report license, with constructors taking nothing, a
 * message, or a message and inner exception.
 */
namespace TelreRex.Analytics.SDK.Http;

/// <summary>
/// 缺少执行报表操作的ReportLicense
/// </summary>
[Serializable]
public class ReportLicenseMissException : Exception
{
    public ReportLicenseMissException() { }
    public ReportLicenseMissException(string message) : base(message) { }
    public ReportLicenseMissException(string message, Exception inner) : base(message, inner) { }
}
