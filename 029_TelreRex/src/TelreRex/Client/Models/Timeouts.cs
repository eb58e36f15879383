using System;

namespace TelreRex.Client.Models;

public static class Timeouts
{
    /// <summary>
    /// Limits for player, server, connect and storage operations; each connect attempt uses the 10
    /// second value.
    /// </summary>
    public static readonly TimeSpan PlayerOperationsTimeout = TimeSpan.FromSeconds(8);
    public static readonly TimeSpan ServerOperationsTimeout = TimeSpan.FromSeconds(8);
    public static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(10);
    public static readonly TimeSpan StorageTimeout = TimeSpan.FromSeconds(4);
}
