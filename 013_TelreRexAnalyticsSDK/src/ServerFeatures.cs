/*
 * Gates client features on the server's API version: each predicate is true when the version is at
 * or above a fixed threshold. Versions compare major, then minor, then build, then revision, so
 * 2.9.200 is below 2.10.22. A missing build counts as -1, so a two-part 2.8 is below 2.8.0 and
 * fails every 2.8.x check. A null version makes every check false.
 */
using System;

namespace TelreRex.Analytics.SDK;

/// <summary>
/// Thresholds are not listed in ascending order, so passing one check says nothing about the checks
/// above it. For example, 2.10.39 passes the WebSocket JWT check but fails the JWT POST check,
/// which needs 2.11.41.
/// </summary>
public static class ServerFeatures
{
    public static bool ChainingEventsIdentification(Version apiVersion) => apiVersion >= new Version(2, 4, 1);
    public static bool FacePaginationSupported(Version apiVersion) => apiVersion >= new Version(2, 6, 0);
    public static bool BasicEventsSearchSupported(Version apiVersion) => apiVersion >= new Version(2, 7, 3);
    public static bool ServiceEventsSupported(Version apiVersion) => apiVersion >= new Version(2, 8, 5);
    public static bool ExtendedFaceSearchSupported(Version apiVersion) => apiVersion >= new Version(2, 8, 13);
    public static bool IsDebugModeEnabledSupported(Version apiVersion) => apiVersion >= new Version(2, 7, 13);
    public static bool IsVirtualTestingSupported(Version apiVersion) => apiVersion >= new Version(2, 8, 22);
    public static bool CanEditFaceAttributes(Version apiVersion) => apiVersion >= new Version(2, 8, 25);
    public static bool IsLicenseCheckingReportSupported(Version apiVersion) => apiVersion >= new Version(2, 8, 32);
    public static bool IsPinReactionSupported(Version apiVersion) => apiVersion >= new Version(2, 8, 83);
    public static bool IsJwtGetSupported(Version apiVersion) => apiVersion >= new Version(2, 8, 95);
    public static bool IsMacrosSupported(Version apiVersion) => apiVersion >= new Version(2, 8, 108);
    public static bool IsZonesRoomControlSupported(Version apiVersion) => apiVersion >= new Version(2, 8, 131);
    public static bool MultipleChannelsActionSupported(Version apiVersion) => apiVersion >= new Version(2, 8, 136);
    /// <summary>
    /// Needs minor version 10, so every 2.8 or 2.9 build fails here even when the multiple-channels
    /// check above passes from 2.8.136.
    /// </summary>
    public static bool MultipleDuplicateChannelsActionSupported(Version apiVersion) => apiVersion >= new Version(2, 10, 36);
    public static bool RepeatPassageSupported(Version apiVersion) => apiVersion >= new Version(2, 8, 149);
    public static bool IsPerformanceStatusSupported(Version apiVersion) => apiVersion >= new Version(2, 8, 150);
    /// <summary>
    /// Shares the 2.8.150 threshold with the performance status check, so the two always agree.
    /// </summary>
    public static bool IsExtraPictureSupported(Version apiVersion) => apiVersion >= new Version(2, 8, 150);
    public static bool IsLicensePlateConditionsSupported(Version apiVersion) => apiVersion >= new Version(2, 9, 2);
    public static bool IsClassCountingConditionsSupported(Version apiVersion) => apiVersion >= new Version(2, 10, 22);
    public static bool HasFramesInSecondFractional(Version apiVersion) => apiVersion >= new Version(2, 10, 29);
    public static bool HasFramesDroppedPerPeriodInfo(Version apiVersion) => apiVersion >= new Version(2, 10, 34);
    public static bool IsIntegrationSettingsSupported(Version apiVersion) => apiVersion >= new Version(2, 10, 35);
    public static bool IsJwtPostSupported(Version apiVersion) => apiVersion >= new Version(2, 11, 41);
    /// <summary>
    /// Unlike the other predicates this is an extension method, so it can also be called on the
    /// version itself.
    /// </summary>
    public static bool IsWebSocketByJwtSupported(this Version apiVersion) => apiVersion >= new Version(2, 10, 39);
    public static bool IsPersonCheckpointConditionsSupported(Version apiVersion) => apiVersion >= new Version(2, 11, 50);
    public static bool IsServiceMigrationSupported(Version apiVersion) => apiVersion >= new Version(2, 12, 54);
    public static bool IsGestureConditionsSupported(Version apiVersion) => apiVersion >= new Version(2, 12, 56);
    public static bool IsGetImagesSupported(Version apiVersion) => apiVersion >= new Version(2, 11, 55);
    public static bool IsExtendedDetectorsInfoSupported(Version apiVersion) => apiVersion >= new Version(2, 12, 81);
    public static bool IsKafkaSettingsSupported(Version apiVersion) => apiVersion >= new Version(2, 12, 80);
    public static bool IsRestartViaPostSupported(Version apiVersion) => apiVersion >= new Version(2, 12, 86);
    public static bool IsServerLicenseSupported(Version apiVersion) => apiVersion >= new Version(2, 12, 87);
    public static bool IsLicensePlateOrganizationsSupported(Version apiVersion) => apiVersion >= new Version(2, 12, 91);
    public static bool IsFaceEstimatorsSeparateSupported(Version apiVersion) => apiVersion >= new Version(2, 12, 96);
    public static bool IsAlprCoreServerLicenseSupported(Version apiVersion) => apiVersion >= new Version(2, 12, 113);
    /// <summary>
    /// Shares the 2.12.113 threshold with the ALPR core license check above it.
    /// </summary>
    public static bool IsFindChannelFilterSupported(Version apiVersion) => apiVersion >= new Version(2, 12, 113);
    public static bool IsNewDirectionsSupported(Version apiVersion) => apiVersion >= new Version(2, 12, 103);
    public static bool IsUseRelatedDirectionSupported(Version apiVersion) => apiVersion >= new Version(2, 12, 119);
    public static bool IsKafkaServiceCanEnable(Version apiVersion) => apiVersion >= new Version(2, 12, 122);
}
