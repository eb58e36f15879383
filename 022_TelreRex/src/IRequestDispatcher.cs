/*
 * Disposable dispatcher that accepts serializable command requests through SendRequest.
 */
using System;

using TelreRex.Messaging;

namespace TelreRex {
	interface IRequestDispatcher : IDisposable {
		void SendRequest(ISerializableCommand request);
	}
}
