/*
 * Four int deny values, for play, PTZ, read and write.
 */
namespace TelreRex {
	public interface ITelreRexDeny {
		int Play { get; }
		int PTZ { get; }
		int Read { get; }
		int Write { get; }
	}
}
