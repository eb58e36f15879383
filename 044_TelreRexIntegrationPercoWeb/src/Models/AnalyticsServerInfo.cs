/*
 * Server address and server id, together with the storage connection settings from the analytics
 * SDK.
 */
using TelreRex.Analytics.SDK;

namespace TelreRex.Integrations.PercoWeb.Models;

public record AnalyticsServerInfo(Uri Uri, string ServerId, StorageConnectionSettings StorageConnectionSettings);
