using TelreRex.Messaging;

namespace TelreRex
{
	/// <summary>
	/// An interaction that keeps the server's connection to the camera open between requests, as
	/// a stream sent in parts needs: the first request asks the server to hold the connection
	/// (held socket -1), the answer names it, later requests go through it, and Dispose closes it.
	/// </summary>
	internal class OnvifInteractionSession : OnvifInteraction
	{
		public OnvifInteractionSession(TelreRexChannel camera, int timeout) : base(camera, timeout)
		{
			HeldSocket = -1;
		}

		protected override void OnReply(OnvifCommandsPacket packet)
		{
			if (packet.tcp_hold_sock > 0)
			{
				HeldSocket = packet.tcp_hold_sock;
			}
		}

		public override void Dispose()
		{
			if (HeldSocket > 0)
			{
				Camera.Server.SendRequest(OnvifCommand.CreateCloseConnectionCommand(HeldSocket, Camera.ChannelID));
				HeldSocket = 0;
			}

			base.Dispose();
		}
	}
}
