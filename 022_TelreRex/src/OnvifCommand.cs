/*
 * Wraps an ONVIF packet as a binary command. The serializer is picked by server version once, in
 * the constructor, and GetData hands the packet to it.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex
{
    internal sealed class OnvifCommand : BinaryCommand
    {
        private readonly IOnvifCommandsPacket _packet;

        public OnvifCommandsPacket OnvifPacket { get; }

        internal override BinaryCommands Command { get; } = BinaryCommands.ONVIF;

        public OnvifCommand([NotNull] OnvifCommandsPacket onvifPacket, [NotNull] Version version)
        {
            OnvifPacket = onvifPacket;
            _packet = OnvifMessageFactory.Create(version);
        }

        protected override byte[] GetData() => _packet.Serialize(OnvifPacket);
    }
}
