/*
 * Immutable event arguments pairing a camera's IP address with its IPCamError code.
 */
using System;
using System.Net;

namespace TelreRex {
	public class IPCamErrorArgs : EventArgs {
		public IPCamErrorArgs(IPAddress addr, IPCamError er) {
			Error = er;
			Address = addr;
		}

		public IPAddress Address { get; }
		public IPCamError Error { get; }
	}
}
