/*
 * Declares read-only string properties that name an application and its data and log folders.
 */
namespace TelreRex.Configurator.SDK.Services
{
	interface ISysPathProvider
	{
		string AppName { get; }
		string AppLogsFolder { get; }
		string CommonAppDataPath { get; }
		string CompanyAppDataPath { get; }
		string CommonLogsFolder { get; }
		string ApplicationAppDataPath { get; }
	}
}
