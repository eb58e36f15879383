/*
 * Callbacks for invalid or missing IP and mask settings per adapter id, and for masks that differ
 * across adapters.
 */
namespace TelreRex {
	public interface INetworkInterfaceSettingsErrorsReporter {
		void IpInvalidFormat(int adapterId);
		void MaskInvalidFormat(int adapterId);
		void IPAddressNotSpecified(int adapterId);
		void MaskNotSpecified(int adapterId);
		void MasksShouldBeTheSame(int[] adaptersIds);
	}
}
