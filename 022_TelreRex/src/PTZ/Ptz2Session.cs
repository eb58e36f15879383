/*
 * Wraps analog PTZ command strings as channel ID, command and a fixed 10 in a PTZ2Command, in
 * repeated (non-continuous) mode. Throws NotSupportedException when the server version lacks PTZ2.
 */
using System;
using JetBrains.Annotations;
using TelreRex.IPCamsDesc;
using TelreRex.Messaging;

namespace TelreRex.ptz {
	internal class Ptz2Session : AnalogPtzSessionBase, IPTZSession {
		public Ptz2Session(TelreRexChannel channel, PTZBehaviorSettings preferences, Action<string> trace) : base(
			channel, preferences, isContinues: false, trace) { }


		protected override void SendCommand(string cmdString) {
			if (!Channel.Server.Version.PTZ2())
				throw new NotSupportedException();

			var cmdStr = $"{Channel.ChannelID} {cmdString} {10}";
			Channel.Server.SendRequest(new PTZ2Command(cmdStr));
			Trace?.Invoke(cmdStr);
		}
	}
}
