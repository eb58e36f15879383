/*
 * Turns Windows auto-start for the client on or off through one value under the machine-wide Run
 * key. Auto-start counts as enabled only when that value's data equals the path of the executable
 * beside this assembly.
 */
namespace TelreRex.ClientSettings.Helpers;

internal class AutoRunAppValue
{
    private static readonly string TargetAppName = "Domination Client";
    private static readonly string RootPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)!;
    private static readonly string TargetAppFullPath = System.IO.Path.Combine(RootPath, "Domination Client.exe");

    private const string AutoRunRegKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
        
    public bool IsAutoRunEnabled
    {
        get => _autoRunRegistry.Value == TargetAppFullPath;
        set
        {
            if (value)
            {
                _autoRunRegistry.SetValue(TargetAppFullPath);
            }
            else
            {
                _autoRunRegistry.RemoveSection();
            }
        }
    }

    /// <summary>
    /// Reads are cached by the record. Disabling clears that cache, so the next check reads the
    /// registry again.
    /// </summary>
    private readonly RegistryRecord<string> _autoRunRegistry = new(RegistrySection.LocalMachine, AutoRunRegKey, TargetAppName);
}
