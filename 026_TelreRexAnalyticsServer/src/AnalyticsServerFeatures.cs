/*
 * Answers feature questions for an analytics server by handing its API version to a ServerFeatures
 * check from the SDK, so callers can gate features on either a connected AnalyticsServer or a
 * ServerInfo record. The AnalyticsServer extensions pass server.ApiVersion on as it is, while the
 * ServerInfo extensions first turn the version string into a Version. The class keeps no state of
 * its own, and each call checks the version it is given at that moment.
 */
using System;
using TelreRex.Analytics.SDK;

namespace TelreRex.AnalyticsServer;

static class AnalyticsServerFeatures {
    public static bool ChainingEventsIdentification(this AnalyticsServer server) {
        return ServerFeatures.ChainingEventsIdentification(server.ApiVersion);
    }

    public static bool FacePaginationSupported(this AnalyticsServer server) {
        return ServerFeatures.FacePaginationSupported(server.ApiVersion);
    }

    public static bool BasicEventsSearchSupported(this AnalyticsServer server) {
        return ServerFeatures.BasicEventsSearchSupported(server.ApiVersion);
    }

    public static bool ServiceEventsSupported(this AnalyticsServer server) {
        return ServerFeatures.ServiceEventsSupported(server.ApiVersion);
    }

    public static bool ParkingSupported(this AnalyticsServer server) {
        return ServerFeatures.ServiceEventsSupported(server.ApiVersion);
    }

    public static bool RepeatPassageSupported(this AnalyticsServer server) {
        return ServerFeatures.RepeatPassageSupported(server.ApiVersion);
    }

    public static bool ExtendedFaceSearchSupported(this AnalyticsServer server) {
        return ServerFeatures.ExtendedFaceSearchSupported(server.ApiVersion);
    }

    /// <summary>
    /// Maps onto ServerFeatures.CanEditFaceAttributes rather than onto a check with the same name.
    /// </summary>
    public static bool FaceAttributesModificationSupported(this AnalyticsServer server) {
        return ServerFeatures.CanEditFaceAttributes(server.ApiVersion);
    }

    public static bool IsJwtGetSupported(this AnalyticsServer server) {
        return ServerFeatures.IsJwtGetSupported(server.ApiVersion);
    }

    /// <summary>
    /// The version text is parsed with Version.TryParse. Null, text such as "abc", or a single
    /// number such as "2" fails to parse and falls back to new Version(), which is 0.0, so the
    /// check is judged as for the lowest possible version. Text such as "2.5" is passed on as 2.5.
    /// </summary>
    public static bool IsJwtGetSupported(this ServerInfo serverInfo) {
        return ServerFeatures.IsJwtGetSupported(Version.TryParse(serverInfo.ApiVersion, out var version) ? version : new Version());
    }

    /// <summary>
    /// Uses the same parsing and 0.0 fallback as the ServerInfo overload of IsJwtGetSupported.
    /// </summary>
    public static bool IsJwtPostSupported(this ServerInfo serverInfo) {
        return ServerFeatures.IsJwtPostSupported(Version.TryParse(serverInfo.ApiVersion, out var version) ? version : new Version());
    }

    public static bool IsJwtPostSupported(this AnalyticsServer server) {
        return ServerFeatures.IsJwtPostSupported(server.ApiVersion);
    }
    
    public static bool IsExtraPictureSupported(this AnalyticsServer server) {
        return ServerFeatures.IsExtraPictureSupported(server.ApiVersion);
    }

    public static bool IsLicensePlateConditionsSupported(this AnalyticsServer server) {
        return ServerFeatures.IsLicensePlateConditionsSupported(server.ApiVersion);
    }

    public static bool IsClassCountingConditionsSupported(this AnalyticsServer server) {
        return ServerFeatures.IsClassCountingConditionsSupported(server.ApiVersion);
    }

    public static bool IsGestureConditionsSupported(this AnalyticsServer server) {
        return ServerFeatures.IsGestureConditionsSupported(server.ApiVersion);
    }

    public static bool IsPersonCheckpointConditionsSupported(this AnalyticsServer server) {
        return ServerFeatures.IsPersonCheckpointConditionsSupported(server.ApiVersion);
    }
}
