// ReSharper disable once CheckNamespace
namespace TelreRex.ClientSettings.Helpers
{
	/// <summary>
	/// Member order fixes the underlying values; reordering changes any stored numbers.
	/// </summary>
	enum RegistrySection
	{
		CurrentUser,
		LocalMachine,
		ClassesRoot,
		Users,
		CurrentConfig
	}
}
