/*
 * Immutable record views of analytics-server license totals and of each server's configured
 * license.
 */
namespace LicenseServer.Domain;

using TelreRex.Enterprise.Domain.Shared;

/// <summary>
/// All five status figures share the AnalyticsServerLicense type.
/// </summary>
public record AnalyticsLicensesStatus(
    AnalyticsServerLicense Installed,
    AnalyticsServerLicense Configured,
    AnalyticsServerLicense AvailableToConfigure,
    AnalyticsServerLicense Used,
    AnalyticsServerLicense Free);

public record AnalyticsServerConfig(
    AnalyticsServerId ServerId,
    string LastKnownName,
    AnalyticsServerLicense License);
