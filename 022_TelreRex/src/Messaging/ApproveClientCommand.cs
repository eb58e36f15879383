/*
 * Fills the permission block of an approval packet. The base class writes the header and moves the
 * stream to offset 68, and this code then writes four combined server/log bytes, six 16-byte
 * per-channel bitmasks and a 4-byte transfer limit. That is 104 bytes, so the block ends exactly
 * at the 172-byte packet size.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Utils;

namespace TelreRex.Messaging;

internal sealed class ApproveClientCommand : AuthClientCommandBase
{
    private const int BitsInByte = 8;
    
    public ApproveClientCommand(string token, ApprovedClientDescription clientDescription) : 
        base(token, clientDescription)
    {
    }

    protected override void WritePermissions(MemoryStream stream)
    {
        // Each of the four bytes stands for one right, in the order connect, play archive, setup,
        // control. Server rights use bit 0x10 and log rights use bit 0x08, so a right held in both
        // gives 0x18.
        var serverMask = ToMasks(ClientDescription.ServerPermissions, 1 << 4);
        var logMask = ToMasks(ClientDescription.LogPermissions, 1 << 3);

        var mask = serverMask
            .Zip(logMask, (server, log) => (byte)(server | log))
            .ToArray();
        
        stream.WriteBytes(mask);

        var channelPermissions = ClientDescription.ChannelsPermissions;
        if (channelPermissions.Count > MaxChannels)
        {
            // Only 128 channels fit in the 16-byte masks, so later entries are dropped.
            channelPermissions = channelPermissions.Take(MaxChannels).ToList();
        }
        
        stream.WriteBytes(BuildChannelsMask(channelPermissions, 
            static channel => channel.CanConnect));
        
        stream.WriteBytes(BuildChannelsMask(channelPermissions, 
            static channel => channel.CanPlayArchive));
        
        stream.WriteBytes(BuildChannelsMask(channelPermissions, 
            static channel => channel.CanSetup));
        
        stream.WriteBytes(BuildChannelsMask(channelPermissions,
            static channel => channel.CanControl));
        
        stream.WriteBytes(BuildChannelsMask(channelPermissions, 
            static channel => channel.AudioPermissions.CanConnect));
        
        stream.WriteBytes(BuildChannelsMask(channelPermissions, 
            static channel => channel.AudioPermissions.CanPlayArchive));
        
        stream.WriteBytes(BitConverter.GetBytes(ClientDescription.TxLimit));
    }

    /// <summary>
    /// Bit i is set when TryGetAt finds channel i and the selector returns true. BitArray.CopyTo
    /// packs the low bit first, so channel 0 lands in 0x01 of byte 0 and channel 9 in 0x02 of byte
    /// 1.
    /// </summary>
    private static byte[] BuildChannelsMask(IReadOnlyList<IChannelPermissions> channelsPermissions, 
        Func<IChannelPermissions, bool> getValue)
    {
        var mask = new BitArray(MaxChannels);
        for (var i = 0; i < MaxChannels; i++)
        {
            mask[i] = channelsPermissions.TryGetAt(i, out var permissions) && getValue.Invoke(permissions);
        }
        
        var bytes = new byte[MaxChannels / BitsInByte];
        mask.CopyTo(bytes, 0);
        
        return bytes;
    }

    private static byte[] ToMasks(IPermissions permissions, byte accessBit) => new[]
    {
        permissions.CanConnect ? accessBit : (byte)0,
        permissions.CanPlayArchive ? accessBit : (byte)0,
        permissions.CanSetup ? accessBit : (byte)0,
        permissions.CanControl ? accessBit : (byte)0
    };
}
