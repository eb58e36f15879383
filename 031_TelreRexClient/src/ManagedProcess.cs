using System.Diagnostics;
using System.IO;
using System.Linq;

namespace TelreRex.Client
{
    /// <summary>
    /// A program that the client starts, by the path of its executable; IsRunning tells whether a
    /// copy of it runs now.
    /// </summary>
    public class ManagedProcess
    {
        public ManagedProcess(string executablePath)
        {
            ExecutablePath = executablePath;
        }

        public string ExecutablePath { get; }

        public string ProcessName => Path.GetFileNameWithoutExtension(ExecutablePath);

        public bool IsRunning => FindRunning() != null;

        /// <summary>
        /// A running copy of the program; null when there is none.
        /// </summary>
        public Process FindRunning() => Process.GetProcessesByName(ProcessName).FirstOrDefault();
    }
}
