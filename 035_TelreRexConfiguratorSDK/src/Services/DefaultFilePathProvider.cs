using System.IO;

namespace TelreRex.Configurator.SDK.Services
{
	/// <summary>
	/// Represents component responsible to provide paths to files which belong to application.
	/// </summary>
	internal sealed class DefaultFilePathProvider : IFilesPathsProvider
	{
		private const string SessionFileName = "Configurator.config";

		public DefaultFilePathProvider(ISysPathProvider sysPathProvider)
		{
			// The path is built once here, so a later change of ApplicationAppDataPath does not
			// affect an existing instance.
			SessionFullPath = Path.Combine(sysPathProvider.ApplicationAppDataPath, SessionFileName);
		}

		/// <summary>
		/// Gets the session full path to session file.
		/// </summary>
		/// <value>The session full path to session file.</value>
		public string SessionFullPath { get; }
	}
}
