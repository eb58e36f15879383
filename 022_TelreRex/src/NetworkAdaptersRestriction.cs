/*
 * Adapter restriction modes: None 0, OnlySecondary 1, OnlyPrimary 2.
 */
namespace TelreRex {
	public enum NetworkAdaptersRestriction {
		None = 0,
		OnlySecondary = 1,
		OnlyPrimary = 2
	}
}
