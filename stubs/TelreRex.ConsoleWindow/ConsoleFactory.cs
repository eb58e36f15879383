// Stand-in for TelreRex.ConsoleWindow.ConsoleFactory: creates the console window on the given dispatcher.
using System.Windows.Threading;

namespace TelreRex.ConsoleWindow;

public static class ConsoleFactory
{
	public static IConsole Create(Dispatcher dispatcher) => new ConsoleWindow(dispatcher);
}
