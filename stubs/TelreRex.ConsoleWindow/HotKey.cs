// Stand-in for TelreRex.ConsoleWindow.HotKey: a system-wide hot key registered for a window
// (user32 RegisterHotKey), raising HotKeyPressed while it is registered.
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace TelreRex.ConsoleWindow;

public sealed class HotKey : IDisposable
{
	private const int WmHotKey = 0x0312;
	private static int _nextId = 0x7000;

	private readonly int _id = Interlocked.Increment(ref _nextId);
	private readonly HwndSource _source;

	public event Action<HotKey>? HotKeyPressed;

	public ModifierKeys Modifiers { get; }

	public Key Key { get; }

	public HotKey(ModifierKeys modifiers, Key key, Window window)
	{
		Modifiers = modifiers;
		Key = key;
		var handle = new WindowInteropHelper(window).EnsureHandle();
		_source = HwndSource.FromHwnd(handle);
		_source.AddHook(WndProc);
		RegisterHotKey(handle, _id, (uint)modifiers, (uint)KeyInterop.VirtualKeyFromKey(key));
	}

	private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
	{
		if (msg == WmHotKey && wParam.ToInt32() == _id)
		{
			HotKeyPressed?.Invoke(this);
			handled = true;
		}

		return IntPtr.Zero;
	}

	public void Dispose()
	{
		UnregisterHotKey(_source.Handle, _id);
		_source.RemoveHook(WndProc);
	}

	[DllImport("user32.dll")]
	private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

	[DllImport("user32.dll")]
	private static extern bool UnregisterHotKey(IntPtr hWnd, int id);
}
