/*
 * Three int behaviours, Reset 0, Drop 1 and Queue 2; Reset is the default.
 */
namespace TelreRex {
	public enum EventBehavior {
		Reset = 0,
		Drop = 1,
		Queue = 2
	}
}
