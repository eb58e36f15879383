/*
 * Computes per-user folder paths once at construction from the application and company names. Data
 * goes under ApplicationData\Company\App and logs under ApplicationData\Company\Logs\App.
 */
using System;
using System.IO;

namespace TelreRex.Configurator.SDK.Services
{
    // ReSharper disable once UnusedType.Global
    internal class SysPathsProvider : ISysPathProvider
    {
        private const string LogsFolderName = "Logs";

        public SysPathsProvider(AppInfo appInfo)
        {
            AppName = appInfo.AppName;
            // ApplicationData is the current user's roaming application data folder.
            CommonAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            CompanyAppDataPath = Path.Combine(CommonAppDataPath, appInfo.CompanyName);
            ApplicationAppDataPath = Path.Combine(CompanyAppDataPath, AppName);
            // The log folder shared by all of the company's applications sits beside their data
            // folders.
            CommonLogsFolder = Path.Combine(CompanyAppDataPath, LogsFolderName);
            AppLogsFolder = Path.Combine(CommonLogsFolder, AppName);
        }

        public string AppName { get; }
        public string AppLogsFolder { get; }
        public string CommonAppDataPath { get;  }
        public string CompanyAppDataPath { get; }
        public string CommonLogsFolder { get; }
        public string ApplicationAppDataPath { get; }
    }
}
