/*
 * Gathers the application's version text and standard data folder paths once, at construction;
 * nothing changes afterwards. The version string joins the assembly version with three lines read
 * from an embedded git info resource. The folder paths are built from the per-user roaming
 * location and the machine-wide application data location. Paths are only composed here; no
 * directory is created.
 */
using System;
using System.IO;
using System.Diagnostics;
using Catel.Reflection;
using TelreRex.UICommon;
using EmbeddedResource = TelreRex.Analytics.SDK.EmbeddedResource;

namespace TelreRex.Client.Models;

public sealed class AppInformation
{
    public AppInformation()
    {
        // A fixed value, independent of the assembly's own version.
        Version = new Version(1, 0, 0, 0);

        var assembly = System.Reflection.Assembly.GetExecutingAssembly();
        ProductVersion = FileVersionInfo.GetVersionInfo(assembly.Location).ProductVersion!;
        var er = new EmbeddedResource(assembly, "Properties/GitInfo.txt");
        var (build, commitMessage, commitWhen) = ReadGitInfo(er.Content);
        // Example: resource lines "42", "msg" and "x" give the assembly.Version(3) text followed
        // by "-msg built: 42 (x)".
        VersionString = $"{assembly.Version(3)}-{commitMessage} built: {build} ({commitWhen})";

        AppDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "Torlarex", "Domination Client");
        ProgramDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Torlarex", "Domination Client");
        // Common settings sit directly in the per-user folder, with profiles and logs in
        // subfolders of it; system settings go under the machine-wide folder.
        CommonSettingsDirectory = AppDataDirectory;
        UserSettingsDirectory = Path.Combine(AppDataDirectory, "Profiles");
        LogsSettingsDirectory = Path.Combine(AppDataDirectory, "Logs");
        SystemSettingsDirectory = Path.Combine(ProgramDataDirectory, "SystemSettings");
    }

    /// <summary>
    /// Lines are read in the order build, message, time. A missing line yields an empty string, and
    /// any read failure yields three empty strings.
    /// </summary>
    private static (string? Build, string? Message, string? When) ReadGitInfo(string content)
    {
        try
        {
            using var sr = new StringReader(content);
            var build = sr.ReadLine()?.Trim() ?? string.Empty;
            var message = sr.ReadLine()?.Trim() ?? string.Empty;
            var when = sr.ReadLine()?.Trim() ?? string.Empty;

            return (build, message, when);
        }
        catch
        {
            return (string.Empty, string.Empty, string.Empty);
        }
    }

    public Version Version { get; }

    public string VersionString { get; }

    public string ProductVersion { get; }

    public string AppDataDirectory { get; }
    public string ProgramDataDirectory { get; }

    public string CommonSettingsDirectory { get; }
    public string UserSettingsDirectory { get; }
    public string LogsSettingsDirectory { get; }
    public string SystemSettingsDirectory { get; }
}
