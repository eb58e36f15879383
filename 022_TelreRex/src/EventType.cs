/*
 * Event kinds numbered from Alarm at 0; None is -1, so default(EventType) is Alarm, not None.
 */
namespace TelreRex {
	internal enum EventType {
		None = -1,
		Alarm = 0,
		Motion = 1,
		Timer = 2,
		User = 3,

		Vers = 4,
		Contact = 5,
		Adam = 6,
		SignalLost = 7,
		SignalRestore = 8,
		IPCamGPIO = 9,
		Analitics = 10
	}
}
