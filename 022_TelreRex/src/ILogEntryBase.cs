/*
 * Common log entry fields: timestamp, a user name that may be null, and address.
 */
using System;
using System.Net;

using JetBrains.Annotations;

namespace TelreRex {
	interface ILogEntryBase {
		DateTime Timestamp { get; }
		[CanBeNull]
		string UserName { get; }
		IPAddress Address { get; }
	}
}
