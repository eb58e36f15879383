/*
 * Byte-sized alarm states, with NoAlarm at 0 as the default value.
 */
namespace TelreRex {
	public enum AlarmType : byte {
		NoAlarm = 0,
		Alarm = 1,
		SignalLost = 2,
		MotionWithNoAlarm = 3
	}
}
