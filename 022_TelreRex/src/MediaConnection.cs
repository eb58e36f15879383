using System.Net;
using JetBrains.Annotations;
using TelreRex.Archive;

namespace TelreRex;

/// <summary>
/// A live media connection for a channel of a server: newer servers share the server's control
/// connection, old ones get a session of their own. Frames and audio come out through NewMedia;
/// the connection closes with the server.
/// </summary>
public abstract class MediaConnection : ConnectionBase
{
	[NotNull]
	private readonly IDeblocker _deblocker;

	internal MediaConnection([NotNull] TelreRexServer server)
	{
		Server = server ?? throw new ArgumentNullException(nameof(server));
		_deblocker = server.IsOldServer ? RealtimeDeblocker.CreateOld() : RealtimeDeblocker.CreateNew();
	}

	[NotNull]
	public TelreRexServer Server { get; }

	internal override ITransport CreateTransport() => Server.CreateRealtimeConnection();

	internal override NetworkCredential GetCredential() => Server.GetCredential();

	public override async Task ConnectAsync(CancellationToken cancellationToken)
	{
		Server.EnsureConnected();
		Server.Disconnected += ServerOnDisconnected;
		try
		{
			await base.ConnectAsync(cancellationToken).ConfigureAwait(false);
		}
		catch
		{
			Server.Disconnected -= ServerOnDisconnected;
			throw;
		}
	}

	protected override void Close(CloseReason reason, Exception exception)
	{
		Server.Disconnected -= ServerOnDisconnected;
		base.Close(reason, exception);
	}

	internal override void OnNewMessage(TelreRexMessage message)
	{
		switch (message)
		{
			case TelreRexImageBlock block:
				OnNewBlock(block, null);
				break;
			case TelreRexAudioPacket audio:
				RaiseNewMedia(TelreRexArchiveSubscription.ConvertAudioPacket(audio));
				break;
		}
	}

	/// <summary>
	/// Splits the block into frames, smooths their timestamps and raises each frame.
	/// </summary>
	internal virtual void OnNewBlock([NotNull] TelreRexImageBlock block, [CanBeNull] TelreRexStreamStatistics streamStatistics)
	{
		var images = block.Deblock();
		_deblocker.Process(images, streamStatistics);
		foreach (var image in images)
			RaiseNewMedia(image);
	}

	private void ServerOnDisconnected(object sender, DisconnectedEventArgs args) => Close(args.Reason, args.Exception);
}
