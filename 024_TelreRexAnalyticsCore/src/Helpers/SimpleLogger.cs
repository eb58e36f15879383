/*
 * Appends timestamped lines to a daily log file named after a given name, stored in a folder of
 * the same name. Instances keep a name and forward to the static writer, which serializes writes
 * with one shared lock and ignores any failure.
 */
using System.Linq;
using System.IO;

namespace TelreRex.Analytics.Core.Helpers
{
    /// <summary>
    /// Простейший логгер
    /// </summary>
    public class SimpleLogger
    {
        private static readonly object Lock = new();
        private readonly string _name;

        public SimpleLogger(string name) => _name = name;

        private static string CreateFileName(string name)
        {
            var invalidChars = Path.GetInvalidFileNameChars();
            // Each invalid file-name character is replaced with '_', so "a/b" becomes "a_b" plus
            // the date suffix.
            return invalidChars.Aggregate($"{name}-{System.DateTime.Now.Date:yyyy-MM-dd}.log", 
                (current, invalidChar) => current.Replace(invalidChar, '_'));
        }

    /// <summary>
    /// Записывает сообщение в файл
    /// </summary>
        public static void LogMessage(string message, string file = "log")
        {
            // One static lock covers all instances, so appends never interleave within the
            // process.
            lock (Lock)
                try
                {
                    var fileName = CreateFileName(file);
                    // The folder uses the unmodified name, while only the file name is cleaned.
                    var dir = Directory.CreateDirectory(file);
                    var filePath = Path.Combine(file, fileName);
                    using StreamWriter writer = File.AppendText(filePath);
                    writer.WriteLine($"[{System.DateTime.Now}] {message}");
                }
                catch 
                {
                    //skip
                }
            
        }

        private const string DefaultFile = "log";
        public void Log(string logMessage)
        {
            // A null name falls back to "log".
            LogMessage(logMessage, _name ?? DefaultFile);
        }
    }
}
