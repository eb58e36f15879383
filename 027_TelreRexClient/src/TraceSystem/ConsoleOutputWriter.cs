using Microsoft.Extensions.Logging;
using TelreRex.ConsoleWindow;
using TelreRex.Logging;
using System.Diagnostics;
using System.Text;
namespace TelreRex.Client.TraceSystem;

/// <summary>
/// While enabled, sends Console.Out and Trace output into the in-app console; Disable restores the
/// original Console.Out.
/// </summary>
class ConsoleOutputWriter : IDisposable
{
    private IConsole CustomConsole { get; }

    private bool _isEnabled;
    private TextWriterTraceListener? _toConsoleErrorTraceListener;
    private readonly TextWriter _standartOut;
    private readonly ToConsoleTextWriter _toConsoleTextWriter;

    public ConsoleOutputWriter(IConsole console, string sourceName)
    {
        // Captured at construction, so Disable restores the writer that was current then.
        _standartOut = Console.Out;

        CustomConsole = console ?? throw new ArgumentNullException(nameof(console));
        _toConsoleTextWriter = new(CustomConsole, LogLevel.Debug, sourceName);
    }

    public void Enable()
    {
        if (_isEnabled)
        {
            return;
        }

        _isEnabled = true;

        Console.SetOut(_toConsoleTextWriter);

        _toConsoleErrorTraceListener = new TextWriterTraceListener(_toConsoleTextWriter);
        Trace.Listeners.Add(_toConsoleErrorTraceListener);
    }

    public void Disable()
    {
        if (!_isEnabled)
        {
            return;
        }

        _isEnabled = false;

        Console.SetOut(_standartOut);

        Trace.Listeners.Remove(_toConsoleErrorTraceListener);
        _toConsoleErrorTraceListener.Dispose();
    }

    public void Dispose()
    {
        Disable();

        _toConsoleTextWriter.Dispose();
    }


    private class ToConsoleTextWriter : TextWriter
    {
        private IConsole CustomConsole { get; }
        private LogLevel LogLevel { get; }
        private string SourceName { get; }

        public override Encoding Encoding => Encoding.UTF8;

        public ToConsoleTextWriter(IConsole console, LogLevel logLevel, string sourceName)
        {
            CustomConsole = console ?? throw new ArgumentNullException(nameof(console));
            LogLevel = logLevel;
            SourceName = sourceName;
        }

        public override void WriteLine(string? value)
        {
            Write(value);
        }

        public override void Write(string? value)
        {
            try
            {
                // Lines are joined without the '\n' so one message spread across calls stays on
                // one line; a change between error and normal lines flushes the buffer, since one
                // Write call takes only one level.
                var parts = value.Split('\n');
                var allText = string.Empty;

                var currentStringIsError = false;

                for (int i = 0; i < parts.Length; i++)
                {
                    var line = parts[i];

                    if (line.Length < 1)
                    {
                        continue;
                    }

                    var thisStringIsError = IsErrorString(line);

                    if (thisStringIsError != currentStringIsError && allText.Length > 0)
                    {
                        //write separately, because one color can't be output from single call

                        var logLevel = currentStringIsError ? LogLevel.Error : LogLevel;
                        CustomConsole.Write(allText, logLevel, SourceName);

                        allText = string.Empty;
                    }

                    allText += line;

                    //we write not in WriteLine because we can get part of single line message what hit into few calls (for example Trace.WriteLine)
                    //in this case we do not want to get line break between text parts;

                    //don't use WriteLine, because it can split line into few parts, for example, "first part \n second part"
                    //becomes two parts: "first part " and "second part";
                    currentStringIsError = thisStringIsError;
                }

                //print rest in buffer
                if (allText.Length > 0)
                {
                    var logLevel = currentStringIsError ? LogLevel.Error : LogLevel;
                    CustomConsole.Write(allText, logLevel, SourceName);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// A line counts as an error when it holds this marker text, in any case.
        /// </summary>
        private static bool IsErrorString(string text)
        {
            return text.IndexOf("сбой", StringComparison.InvariantCultureIgnoreCase) >= 0;
        }
    }

}
