/*
 * Three progress stages in order, NotStarted being 0 and the default.
 */
namespace TelreRex {
	public enum ProgressState {
		NotStarted,
		InProgress,
		Done
	}
}
