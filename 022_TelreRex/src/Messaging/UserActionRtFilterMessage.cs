/*
 * Log record of a user's realtime filter action that copies the server mode and per-channel modes
 * from the message's log data, keeping the channel list as given.
 */
using System.Collections.Generic;

using JetBrains.Annotations;

namespace TelreRex.Messaging
{
	[PublicAPI]
	public class UserActionRtFilterMessage : UserActionMessage
	{
		public RealtimeFilterServerMode ServerMode { get;private set; }
		public IReadOnlyList<RealtimeFilterChannelMode> Channels { get; private set; }

		internal static UserActionRtFilterMessage Create(UserActionRtFilter message)
		{
			var result = Create<UserActionRtFilterMessage>(message);
			result.ServerMode = message.LogData.ServerMode;
			result.Channels = message.LogData.Channels;
			return result;
		}
	}
}
