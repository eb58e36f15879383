using System.Globalization;
using JetBrains.Annotations;
using TelreRex.Messaging;

namespace TelreRex;

/// <summary>
/// A copy of some server settings that is edited in memory and applied to the server in one
/// operation: applying writes the settings that differ (SET key=value) and traces each write.
/// </summary>
public abstract class SettingsSnapshotBase
{
	/// <summary>
	/// Told of each setting written while the snapshot is applied.
	/// </summary>
	[CanBeNull]
	public Action<string> Trace { get; set; }

	/// <summary>
	/// Leaves out the writes that would make the server drop its connections (a network restart).
	/// </summary>
	public bool SuppressReconnection { get; set; }

	protected void SetValue([NotNull] TelreRexServer server, [NotNull] string key, [CanBeNull] string value)
		=> Send(server, key, "\"" + (value ?? string.Empty) + "\"");

	protected void SetValue([NotNull] TelreRexServer server, [NotNull] string key, int value)
		=> Send(server, key, value.ToString(CultureInfo.InvariantCulture));

	protected void SetValue([NotNull] TelreRexServer server, [NotNull] string key, uint value)
		=> Send(server, key, value.ToString(CultureInfo.InvariantCulture));

	protected void SetValue([NotNull] TelreRexServer server, [NotNull] string key, double value)
		=> Send(server, key, value.ToString(CultureInfo.InvariantCulture));

	protected void SetValue([NotNull] TelreRexServer server, [NotNull] string key, bool value)
		=> Send(server, key, value ? "1" : "0");

	/// <summary>
	/// Durations are written in whole seconds.
	/// </summary>
	protected void SetValue([NotNull] TelreRexServer server, [NotNull] string key, TimeSpan value)
		=> Send(server, key, ((int)value.TotalSeconds).ToString(CultureInfo.InvariantCulture));

	/// <summary>
	/// Writes the flag as the server's own 1 or 0, also where the server already holds that value:
	/// such writes are commands (for example, restarting an interface), not settings.
	/// </summary>
	protected void SetValueExactly([NotNull] TelreRexServer server, [NotNull] string key, bool value)
		=> Send(server, key, value ? "1" : "0");

	/// <summary>
	/// Removes the setting from the server (UNSET), which then falls back to its default.
	/// </summary>
	protected void ResetValue([NotNull] TelreRexServer server, [NotNull] string key)
	{
		Trace?.Invoke($"{key} reset");
		server.SendRequest(new UnsetCommand(key));
	}

	protected internal static bool AreStringSettingsEqual([CanBeNull] string left, [CanBeNull] string right)
		=> string.Equals(left ?? string.Empty, right ?? string.Empty, StringComparison.Ordinal);

	private void Send(TelreRexServer server, string key, string value)
	{
		Trace?.Invoke($"{key}={value}");
		server.SendRequest(new SetCommand(key, value));
	}
}

/// <summary>
/// Settings that any server can apply.
/// </summary>
public abstract class SettingsSnapshot<TSettings> : SettingsSnapshotBase
{
	internal abstract Task<TSettings> ApplyAsync([NotNull] TelreRexServer server, CancellationToken cancellationToken);
}

/// <summary>
/// Settings that only a server of the given kind can apply.
/// </summary>
public abstract class SettingsSnapshot<TSettings, TServer> : SettingsSnapshotBase
	where TServer : TelreRexServer
{
	internal abstract Task<TSettings> ApplyAsync([NotNull] TServer server, CancellationToken cancellationToken);
}

/// <summary>
/// Settings of one channel; their keys hold {0} where the channel number goes.
/// </summary>
public abstract class ChannelSettingOnServerBase<TSettings> : SettingsSnapshot<TSettings>
{
	protected ChannelSettingOnServerBase(int channelId)
	{
		ChannelId = channelId;
	}

	public int ChannelId { get; }

	protected void SetChannelValue([NotNull] TelreRexServer server, [NotNull] string keyFormat, [CanBeNull] string value)
		=> SetValue(server, ChannelKey(keyFormat), value);

	protected void SetChannelValue([NotNull] TelreRexServer server, [NotNull] string keyFormat, int value)
		=> SetValue(server, ChannelKey(keyFormat), value);

	protected void SetChannelValue([NotNull] TelreRexServer server, [NotNull] string keyFormat, double value)
		=> SetValue(server, ChannelKey(keyFormat), value);

	protected void SetChannelValue([NotNull] TelreRexServer server, [NotNull] string keyFormat, TimeSpan value)
		=> SetValue(server, ChannelKey(keyFormat), value);

	protected void SetChannelValue([NotNull] TelreRexServer server, [NotNull] string keyFormat, bool value)
		=> SetValue(server, ChannelKey(keyFormat), value);

	private string ChannelKey(string keyFormat) => string.Format(CultureInfo.InvariantCulture, keyFormat, ChannelId);
}
