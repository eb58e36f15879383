namespace TelreRex {
	/// <summary>
	/// Reports adapter-pair problems, with each method receiving the IDs of the adapters involved.
	/// </summary>
	public interface ICamerasNetworkInterfaceSettingsErrorsReporter : INetworkInterfaceSettingsErrorsReporter {
		void BothAdaptersAreDisabled(int[] adaptersIds);
		void BothAdaptersHaveTheSameAddress(int[] adaptersIds);
		void AdaptersHaveDifferentMask(int[] adaptersIds);
		void Adapter1ShouldBeEnabledToEnableAdapter2(int[] adaptersIds);
	}
}
