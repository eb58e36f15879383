// Stand-in for TelreRex.ConsoleWindow.IConsole: the client's debug console, a window of log pages
// (one a source) with a command line; it is also a logger provider, so the log system writes into it.
using Microsoft.Extensions.Logging;

namespace TelreRex.ConsoleWindow;

public interface IConsole : ILoggerProvider
{
	/// <summary>Raised with the text the user enters in the command line.</summary>
	event EventHandler<string> UserCommand;

	IList<CommandDescription> KnownCommands { get; }

	/// <summary>The source whose page is shown.</summary>
	string ShowedSource { get; }

	bool IsShowed { get; }

	bool TopMost { get; set; }

	void Write(string text, LogLevel logLevel, string source);

	void ClearCurrent();

	void ClearAll();

	void Show();

	void Hide();
}
