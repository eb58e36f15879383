/*
 * Keeps the GUI-side state of one analytics server in Data and updates its parts from SDK objects.
 * Channels are filled in two steps. CreateChannelsData builds a fresh array of basic channels from
 * a channel list. UpdateChannelData is then called per channel index to load full settings and
 * status and take the original-state snapshot. The other Update methods each replace one section
 * of Data, and only the license update raises an event. Data must be assigned before any of them
 * is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK;
using ServerInfo = TelreRex.Analytics.SDK.ServerInfo;

namespace ConfigGUI.Model.Data;

[JsonObject(MemberSerialization.OptIn)]
public sealed class AnalyticsServer
{
    [JsonProperty]
    public ServerData Data { get; set; }

    [JsonProperty]
    public bool IsActive { get; set; }

    public event EventHandler? LicenseInfoUpdated;
    
    /// <summary>
    /// Keeps the whole serverInfo and also copies its Name, ServerID, IsArm and OsPlatform onto
    /// Data, so those fields match it after the call.
    /// </summary>
    public void UpdateServerData(ServerInfo serverInfo)
    {
        Data.ServerInfo = serverInfo;
        Data.Name = serverInfo.Name;
        Data.ServerID = serverInfo.ServerID;
        Data.IsArm = serverInfo.IsArm;
        Data.OsPlatform = serverInfo.OsPlatform;
    }
    
    /// <summary>
    /// Replaces the whole channel array. Each channel holds only basic info until UpdateChannelData
    /// fills in its settings. ARM servers get the Rockchip processor source, all others None.
    /// </summary>
    public void CreateChannelsData(IReadOnlyList<ChannelInfo> channels, bool isArm)
    {
        // Array slot i follows list order, while each channel's Index comes from the channel info;
        // UpdateChannelData finds channels by Index, not by slot.
        Data.AnalyticsChannels = new AnalyticsChannel[channels.Count];
        for (var i = 0; i < channels.Count; i++)
        {
            var channelInfo = channels[i];
            
            var analyticsChannel = new AnalyticsChannel
            {
                Name = channelInfo.Name!,
                IsEnabled = channelInfo.IsEnabled,
                Index = channelInfo.Index,
                ProcessorType = isArm ? ProcessorSourceType.Rockchip : ProcessorSourceType.None,
                Status = channelInfo.Status
            };
            Data.AnalyticsChannels[i] = analyticsChannel;
        }
    }

    /// <summary>
    /// First throws InvalidOperationException when no channel has this index, so CreateChannelsData
    /// must already have run with a list containing it. Status entries are matched by
    /// AnalyticsChannelID equal to the same index; a null status or no match leaves the channel
    /// without status.
    /// </summary>
    public void UpdateChannelData(Channel channelData, [CanBeNull] ServerStatus? status, int index)
    {
        var channel = Data.AnalyticsChannels.First(ch => ch.Index == index)!;
        var channelStatus = status?.Channels.FirstOrDefault(x => x.AnalyticsChannelID == index);

        channel.ProcessorType = channelData.ProcessorType;
        channel.Source = channelData.Uri;
        // Analytics, Automation and PostProcessing are asserted non-null with '!' before being
        // wrapped in model objects; ReactionOnPinState is passed as is.
        channel.Analytics = new AnalyticsSettings(channelData.Analytics!);
        channel.ChannelAutomationSettings = new ChannelAutomationSettings(channelData.Automation!);
        channel.PostProcessingSettings = new PostProcessingSettings(channelData.PostProcessing!);
        channel.ReactionOnPinState = new ReactionOnPinStateSettings(channelData.ReactionOnPinState);
        // These four fall back to an empty settings object, empty string, empty rectangle and
        // empty group array, so the channel does not hold null for them.
        channel.ExternalSourceSettings = channelData.ExternalSourceSettings ?? new();
        channel.VirtualTestId = channelData.VirtualTest?.Id ?? string.Empty;
        channel.VirtualTestDest = channelData.VirtualTest?.Dest ?? System.Drawing.RectangleF.Empty;
        channel.ChannelsGroupsIds = channelData.ChannelsGroupsIds ?? [];
        
        ApplyStatus(channel, channelStatus);
        // Taken last, so the snapshot includes everything set above, the status too.
        channel.CreateChannelOriginal();
    }

    /// <summary>
    /// Status becomes null when no entry was found; LastErrorMessage is written only when a status
    /// object exists.
    /// </summary>
    private static void ApplyStatus(AnalyticsChannel analyticsChannel, ChannelStatus? channelStatus)
    {
        analyticsChannel.Status = channelStatus?.WorkingStatusInfo;
        if (analyticsChannel.Status != null)
            analyticsChannel.Status.LastErrorMessage = channelStatus?.LastError;
    }

    public void UpdateStorageConfiguration(StorageSettings storageSettings) =>
        Data.StorageConfiguration = storageSettings;

    public void UpdateLicenseInfo(LicenseInfo licenseInfo)
    {
        Data.LicenseInfo = licenseInfo;
        // Raised after the assignment, so handlers reading Data.LicenseInfo see the new value.
        LicenseInfoUpdated?.Invoke(this, EventArgs.Empty);
    }

    public void UpdateGroups(AccessSettings groupSettings) => Data.AccessSettings = groupSettings;
    
    public void UpdateParsecConfiguration(ParsecSettings parsecSettings) => Data.ParsecConfiguration = parsecSettings;
    
    public void UpdateKafkaConfiguration(KafkaConfiguration kafkaSettings) => Data.KafkaConfiguration = kafkaSettings;

    public void UpdateServiceMigrations(IReadOnlyList<MigrationData> migrations) => Data.ServiceMigrations = migrations;

    public void UpdateLicenseServer(LicenseServerConfiguration licenseServer) => 
        Data.LicenseServerConfiguration = licenseServer;
}
