/*
 * String names of the two configuration kinds: system and user.
 */
namespace TelreRex.Settings
{
	internal static class ConfigurationTypes
	{
		public const string System = "current";
		public const string User = "user";
	}
}
