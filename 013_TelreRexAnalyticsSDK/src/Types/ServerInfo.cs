/*
 * Server name, identifier and version, all stored as plain strings.
 */
using System;

namespace TelreRex.Analytics.SDK.Types
{
    public class ServerInfo
    {
        public string Name { get; set; }

        public string ServerID { get; set; }

        public string Version { get; set; }
    }
}
