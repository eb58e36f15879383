namespace TelreRex {
	/// <summary>
	/// Combines the camera-adapter checks with the general adapter-setting checks.
	/// </summary>
	public interface INetworkInterfaceErrorsReporter : ICamerasNetworkInterfaceSettingsErrorsReporter, INetworkInterfaceSettingsErrorsReporter {
		// адрес между камерами завят, например, камера выставлена в ту же подсеть, что и ИК
		void AddressIsBusy(int camerasAdapterIndex);
	}
}
