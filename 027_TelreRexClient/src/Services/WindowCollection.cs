/*
 * A read-only list of windows, each paired with a string key and kept in insertion order. Lookups
 * work by key or by window, and enumeration yields only the windows.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace TelreRex.Client.Services
{
    internal class WindowCollection<TWindow> : IReadOnlyList<TWindow> where TWindow : Window
    {
        readonly List<(TWindow window, string key)> _windows = new List<(TWindow, string)>();

        public int Count => _windows.Count;
        public TWindow this[int index] => _windows[index].window;

        public void AddWindow(TWindow window, string key)
        {
            // Duplicate keys or windows are not rejected. Lookups then return the first match.
            _windows.Add((window, key));
        }

        public void RemoveWindow(TWindow window)
        {
            // Removes every entry holding this window. Its key goes with it.
            _windows.RemoveAll(x => x.window == window);
        }

        public TWindow Get(string key)
        {
            // When nothing matches, FirstOrDefault yields a default tuple, so the result is null.
            // The window-to-key lookup below likewise returns null.
            return _windows.FirstOrDefault(w => w.key == key).window;
        }

        public string Get(TWindow window)
        {
            return _windows.FirstOrDefault(w => w.window == window).key;
        }

        public IEnumerator<TWindow> GetEnumerator()
        {
            return _windows.Select(x => x.window).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
