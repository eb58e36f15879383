// Stand-in for the console window of TelreRex.ConsoleWindow: a plain window with one page of lines
// per source, a source selector and a command line; the log system writes into it as a logger provider.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Extensions.Logging;

namespace TelreRex.ConsoleWindow;

internal sealed class ConsoleWindow : IConsole
{
	private readonly Dispatcher _dispatcher;
	private readonly Dictionary<string, ObservableCollection<string>> _pages = new();
	private Window? _window;
	private ComboBox? _sources;
	private ListBox? _lines;
	private bool _topMost;

	public ConsoleWindow(Dispatcher dispatcher)
	{
		_dispatcher = dispatcher;
	}

	public event EventHandler<string>? UserCommand;

	public IList<CommandDescription> KnownCommands { get; } = new List<CommandDescription>();

	public string ShowedSource { get; private set; } = "App";

	public bool IsShowed => _window?.IsVisible ?? false;

	public bool TopMost
	{
		get => _topMost;
		set
		{
			_topMost = value;
			_dispatcher.BeginInvoke(() => { if (_window != null) _window.Topmost = value; });
		}
	}

	public void Write(string text, LogLevel logLevel, string source)
	{
		var line = $"{DateTime.Now:HH:mm:ss.fff} {logLevel}: {text}";
		_dispatcher.BeginInvoke(() => Page(source).Add(line));
	}

	public void ClearCurrent() => _dispatcher.BeginInvoke(() => Page(ShowedSource).Clear());

	public void ClearAll() => _dispatcher.BeginInvoke(() => { foreach (var page in _pages.Values) page.Clear(); });

	public void Show() => _dispatcher.Invoke(() => (_window ??= CreateWindow()).Show());

	public void Hide() => _dispatcher.Invoke(() => _window?.Hide());

	public ILogger CreateLogger(string categoryName) => new ConsoleLogger(this, categoryName);

	public void Dispose() => _dispatcher.BeginInvoke(() => _window?.Close());

	private ObservableCollection<string> Page(string source)
	{
		if (!_pages.TryGetValue(source, out var page))
		{
			_pages[source] = page = new ObservableCollection<string>();
			_sources?.Items.Add(source);
		}

		return page;
	}

	private Window CreateWindow()
	{
		_sources = new ComboBox();
		foreach (var source in _pages.Keys) _sources.Items.Add(source);
		_sources.SelectionChanged += (_, _) =>
		{
			ShowedSource = (string)_sources.SelectedItem;
			_lines!.ItemsSource = Page(ShowedSource);
		};
		_lines = new ListBox { ItemsSource = Page(ShowedSource) };
		var input = new TextBox { ToolTip = string.Join(Environment.NewLine, KnownCommands) };
		input.KeyDown += (_, e) =>
		{
			if (e.Key != Key.Enter) return;
			UserCommand?.Invoke(this, input.Text);
			input.Clear();
		};

		var panel = new DockPanel();
		DockPanel.SetDock(_sources, Dock.Top);
		DockPanel.SetDock(input, Dock.Bottom);
		panel.Children.Add(_sources);
		panel.Children.Add(input);
		panel.Children.Add(_lines);

		return new Window { Title = "Console", Width = 800, Height = 500, Content = panel, Topmost = _topMost };
	}

	private sealed class ConsoleLogger(ConsoleWindow console, string source) : ILogger
	{
		public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

		public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

		public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
		{
			var text = formatter(state, exception);
			console.Write(exception is null ? text : $"{text} {exception}", logLevel, source);
		}
	}
}
