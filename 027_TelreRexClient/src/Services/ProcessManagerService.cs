using System.Diagnostics;
using System.Runtime.InteropServices;

namespace TelreRex.Client.Services;

/// <summary>
/// The programs installed beside the client that it opens: the client settings (007), brought to
/// the front when it runs, started as administrator otherwise.
/// </summary>
public sealed class ProcessManagerService : IProcessManagerService
{
    private const int SwRestore = 9;

    public ManagedProcess ClientSettingsProcess { get; } = new(Path.Combine(AppContext.BaseDirectory, "TelreRex.ClientSettings.exe"));

    public void FocusProcess(ManagedProcess process)
    {
        var running = process.FindRunning();
        if (running == null || running.MainWindowHandle == IntPtr.Zero)
        {
            return;
        }

        ShowWindow(running.MainWindowHandle, SwRestore);
        SetForegroundWindow(running.MainWindowHandle);
    }

    public void RunProcessAsAdmin(ManagedProcess process, string arguments)
    {
        Process.Start(new ProcessStartInfo(process.ExecutablePath, arguments)
        {
            UseShellExecute = true,
            Verb = "runas",
        });
    }

    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
}
