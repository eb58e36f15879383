/*
 * Pairs an analytics server address with the credentials used to reach it.
 */
namespace TelreRex.Integrations.PercoWeb.Models;

public record AnalyticsServerDetails(Uri Uri, Credentials Credentials);
