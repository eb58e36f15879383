/*
 * Sends a firmware image; the payload is the caller's byte array itself, returned unchanged, and a
 * null array is rejected.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex
{
    public sealed class UpdateFirmwareCommand : BinaryCommand
    {
        internal override BinaryCommands Command { get; } = BinaryCommands.UPDATE_FIRMWARE;

        public byte[] FirmwareBytes { get; }

        public UpdateFirmwareCommand([NotNull] byte[] firmwareBytes)
        {
            FirmwareBytes = firmwareBytes ?? throw new ArgumentNullException(nameof(firmwareBytes));
        }

        protected override byte[] GetData() => FirmwareBytes;
    }
}
