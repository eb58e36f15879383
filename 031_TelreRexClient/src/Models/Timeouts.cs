/*
 * Shared fixed timeouts: eight seconds for player and server operations, ten for connecting, four
 * for storage.
 */
using System;

namespace TelreRex.Client.Models;

public static class Timeouts
{
	public static readonly TimeSpan PlayerOperationsTimeout = TimeSpan.FromSeconds(8);
	public static readonly TimeSpan ServerOperationsTimeout = TimeSpan.FromSeconds(8);
	public static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(10);
	public static readonly TimeSpan StorageTimeout = TimeSpan.FromSeconds(4);
}
