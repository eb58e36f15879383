/*
 * Sends analog PTZ command strings unchanged as a PTZCommand in repeated (non-continuous) mode,
 * after checking that the server version supports PTZ, and echoes each one to the trace callback.
 */
using System;
using JetBrains.Annotations;
using TelreRex.IPCamsDesc;
using TelreRex.Messaging;

namespace TelreRex.ptz {
	internal class Ptz1Session : AnalogPtzSessionBase, IPTZSession {
		public Ptz1Session(TelreRexChannel channel, PTZBehaviorSettings preferences, Action<string> trace) : base(
			channel, preferences, isContinues: false, trace) { }

		protected override void SendCommand(string cmdString) {
			if (!Channel.Server.Version.PTZ())
				throw new NotSupportedException();

			Channel.Server.SendRequest(new PTZCommand(cmdString));
			Trace?.Invoke(cmdString);
		}
	}
}
