/*
 * Branding constants for the client and configurator applications: company names, years,
 * executable, installer and license file names, product names and versions.
 */
namespace TelreRex;

public static class Branding
{
    /// <summary>
    /// These are const, so referencing assemblies bake the values in at compile time, and every
    /// consumer must be rebuilt to see a change.
    /// </summary>
    public const string CompanyName = "Torlarex";
	public const string PublicCompanyName = "ООО \"ТЕХНОСФЕРА+\"";
	public const string DominationFoundationYear = "2004";
	public const string DominationCurrentYear = "2025";

    public static class Client
    {
        public const string MainExeFile = "Domination Client.exe";
        public const string SettingsExeFile = "Domination ClientSettings.exe";
        public const string BridgeExeFile = "Domination.IpcBridge.exe";
        public const string DumpExeFile = "createdump.exe";
        public const string LicenseFileName = "LicenseClient";
        public const string AppName = "Domination Client";
        public const string MsiFile = "Domination Client Update.msi";
        public const string ProductName = "Domination Client";

        public const string OriginalMainExeFile = "TelreRex.Client.exe";
        public const string OriginalSettingsExeFile = "TelreRex.ClientSettings.exe";
        public const string OriginalBridgeExeFile = "TelreRex.IpcBridge.exe";

        /// <summary>
        /// Description is a mutable static field rather than a const, so it is read at run time and
        /// can be reassigned, unlike the rest.
        /// </summary>
        public static string Description = "Domination Видеоклиент";
		public const string Version = "2.20";
	}

    public static class Configurator
    {
        public const string AppName = "Domination Configurator";
        public const string MsiFile = "Domination Configurator Update.msi";
        public const string OriginalMainExeFile = "TelreRex.Configurator.exe";
        public const string LicenseFileName = "LicenseConfigurator";
        public const string MainExeFile = "Domination Configurator.exe";
        public const string ProductName = "Domination Configurator";

        /// <summary>
        /// This is the same kind of mutable static field as in Client, so it is not inlined into
        /// consumers.
        /// </summary>
        public static string Description = "Domination Конфигуратор";
		public const string Version = "2.20";
	}
}
