/*
 * Extends the settings reporter with camera adapter-pair errors; each method takes any number of
 * adapter ids through params.
 */
namespace TelreRex {
	public interface ICamerasNetworkInterfaceSettingsErrorsReporter : INetworkInterfaceSettingsErrorsReporter {
		void BothAdaptersAreDisabled(params int[] adaptersIds);
		void BothAdaptersHaveTheSameAddress(params int[] adaptersIds);
		void AdaptersHaveDifferentMask(params int[] adaptersIds);
		void Adapter1ShouldBeEnabledToEnableAdapter2(params int[] adaptersIds);
	}
}
