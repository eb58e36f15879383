/*
 * Immutable host and port pair that rejects a null host and a zero port.
 */
using Catel;
using System;

namespace TelreRex.Configurator.SDK.Models.Servers
{
#pragma warning disable SA1600
    public sealed class ServerHostInfo
    {
        public ServerHostInfo(string host, uint port)
        {
            // Port is unsigned, so only 0 fails this check.
            if (port <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(port));
            }

            Host = host ?? throw new ArgumentNullException(nameof(host));
            Port = port;
        }

        public string Host { get; }

        public uint Port { get; }
    }
#pragma warning restore SA1600
}
