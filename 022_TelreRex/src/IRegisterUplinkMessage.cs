/*
 * Read-only Inn, Title and Nonce strings of an uplink registration message.
 */
namespace TelreRex {
	interface IRegisterUplinkMessage {
		string Inn { get; }
		string Title { get; }

		string Nonce { get; }
	}
}
