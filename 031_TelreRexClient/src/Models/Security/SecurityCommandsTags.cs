/*
 * Fixed set of shared tags, one per guarded command or security setting, each created once when
 * the class is first used. AllTags lists all ten, and SecurityService raises CanExecuteChanged on
 * each of them after every settings load and after the first login. A new tag must also be added
 * to AllTags, or it will never be raised.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex.Client.Models.Security
{
    public static class SecurityCommandsTags
    {
        [NotNull]
        public static ISecurityCommandTag ExportVideoCommandTag { get; } = new SecurityCommandTag("ExportVideo");

        [NotNull]
        public static ISecurityCommandTag ExportSnapshotCommandTag { get; } = new SecurityCommandTag("ExportSnapshot");

        [NotNull]
        public static ISecurityCommandTag ExportReportCommandTag { get; } = new SecurityCommandTag("ExportReport");

        [NotNull]
        public static ISecurityCommandTag EditWorkspaceCommandTag { get; } = new SecurityCommandTag("EditWorkspace");

        [NotNull]
        public static ISecurityCommandTag AppSettingsCommandTag { get; } = new SecurityCommandTag("AppSettings");

        [NotNull]
        public static ISecurityCommandTag ReloginCommandTag { get; } = new SecurityCommandTag("Relogin");

        [NotNull]
        public static ISecurityCommandTag DirectReloginCommandTag { get; } = new SecurityCommandTag("DirectRelogin");

        [NotNull]
        public static ISecurityCommandTag ShutdownCommandTag { get; } = new SecurityCommandTag("Shutdown");

        [NotNull]
        public static ISecurityCommandTag NeedWatermarkTag { get; } = new SecurityCommandTag("Watermark");

        [NotNull]
        public static ISecurityCommandTag BlockTabConnectionsTag { get; } = new SecurityCommandTag("BlockTabConnections");

        /// <summary>
        /// Static initializers run in text order, so this list must stay below the tags it holds or
        /// its entries would be null.
        /// </summary>
        [NotNull]
        public static IReadOnlyList<ISecurityCommandTag> AllTags { get; } = new[]
        {
            ExportVideoCommandTag,
            ExportSnapshotCommandTag,
            ExportReportCommandTag,
            EditWorkspaceCommandTag,
            AppSettingsCommandTag,
            ReloginCommandTag,
            ShutdownCommandTag,
            DirectReloginCommandTag,
            NeedWatermarkTag,
            BlockTabConnectionsTag
        };
    }
}
