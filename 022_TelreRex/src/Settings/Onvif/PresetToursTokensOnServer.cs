/*
 * Holds the token of the preset tour a channel is running, taken from the channel's PTZ state,
 * another instance or a DTO. ApplyAsync checks the channel index, writes the token to the server
 * only when it differs from the channel's current one, and returns a copy of this snapshot.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Settings.Onvif;

public class PresetToursTokensOnServer : ChannelSettingOnServerBase<PresetToursTokensOnServer>
{
    public string? ActiveTourToken { get; set; }

    public PresetToursTokensOnServer(TelreRexChannel channel)
        : base(channel.ChannelID)
    {
        ActiveTourToken = channel.Ptz.ActiveTourToken;
    }

    private PresetToursTokensOnServer(int channelId)
        : base(channelId)
    {
    }

    internal override Task<PresetToursTokensOnServer> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
    {
        if (ChannelId >= server.Channels.Count)
        {
            throw new ArgumentOutOfRangeException();
        }

        if (!AreStringSettingsEqual(server.Channels[ChannelId].Ptz.ActiveTourToken, ActiveTourToken))
        {
            // The key is built by interpolation, so channel 2 writes to
            // "video.input.[2].ptz.onviftourtoken"; a null token is passed on as null.
            SetChannelValue(server, $"video.input.[{ChannelId}].ptz.onviftourtoken", ActiveTourToken);
        }

        return Task.FromResult(Clone());
    }

    public void CopyFrom(PresetToursTokensOnServer original)
    {
        ActiveTourToken = original.ActiveTourToken;
    }

    public PresetToursTokensOnServer Clone()
    {
        return new PresetToursTokensOnServer(ChannelId)
        {
            ActiveTourToken = ActiveTourToken
        };
    }

    public record DTO(string? ActiveTourToken);

    public DTO GetDTO()
    {
        return new DTO(ActiveTourToken);
    }

    public void CopyFrom(DTO dto)
    {
        ActiveTourToken = dto.ActiveTourToken;
    }

    public bool Equals(PresetToursTokensOnServer other)
    {
        // ChannelId is ignored; two snapshots are equal whenever AreStringSettingsEqual accepts
        // their tokens.
        return AreStringSettingsEqual(ActiveTourToken, other.ActiveTourToken);
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((PresetToursTokensOnServer)obj);
    }
}
