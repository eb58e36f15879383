/*
 * Builds the text that describes a record stored on a backup server: server name, channel name and
 * time range, followed by an instruction line. A server or channel that cannot be resolved is
 * shown as its id or index in braces.
 */
using System;
using System.Linq;
using System.Threading;
using Catel.Logging;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels;

public sealed class RecordIntervalDescriptionCache : IRecordIntervalDescriptionBuilder
{
    #region Fields

    private IServerProvider serverProvider;

    /// <summary>
    /// Looked up by backup channel id before a description is built.
    /// </summary>
    [NotNull] private readonly MemoryCache _cache;

    #endregion

    #region Constructors

    public RecordIntervalDescriptionCache(IServerProvider serverProvider)
    {
        this.serverProvider = serverProvider;
        _cache = new MemoryCache(new MemoryCacheOptions());
    }

    /// <summary>
    /// Returns an empty string when the interval has no backup channel or no range.
    /// </summary>
    public string Build(RecordInterval interval, CancellationToken cancellationToken)
    {
        var backupChannelId = interval.BackupChannel;
        var range = interval.RangeOnBackupServer;
        if (backupChannelId == null || range == null)
            return string.Empty;

        //ищем в кэше
        if (_cache.TryGetValue<string>(backupChannelId, out var result))
            return result;

        var server = serverProvider.TryFindServer(backupChannelId.ServerId);
        // The tripled braces in the interpolated string produce literal braces, so an unknown
        // server shows as its id wrapped in braces.
        var serverName = server?.Name ?? $"{{{backupChannelId.ServerId}}}";

        // The index is cast to int for ElementAtOrDefault. An index past the end of the list, or a
        // missing server, falls back to the index in braces, for example '{3}'.
        var channelName = server?.Channels.ElementAtOrDefault((int)backupChannelId.Index)?.Name ??
                          $"{{{backupChannelId.Index}}}";

        return string.Format(TelreRex.Client.Localization.Global.Language.BackupRecordMessageTemplate,
                   serverName, channelName, range.Value.Start, range.Value.End) + Environment.NewLine +
               TelreRex.Client.Localization.Global.Language.BackupRecordDialogOpenInstruction;
    }

    #endregion
}
