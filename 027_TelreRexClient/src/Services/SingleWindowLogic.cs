/*
 * Keeps at most one window of a type open. A second open request does nothing while one exists.
 * When the window closes, the reference is cleared so a new one can be opened, and the optional
 * callbacks report each open and close.
 */
using System;
using System.Windows;
using MahApps.Metro.Controls;

namespace TelreRex.Client.Services
{
    internal class SingleWindowLogic<TWindow> where TWindow : MetroWindow, new()
    {
        private readonly Action<TWindow> _onOpened;
        private readonly Action<TWindow> _onClosed;

        TWindow _window;

        /// <summary>
        /// onFound is invoked after a window is shown, and onNotFound after it closes.
        /// </summary>
        public SingleWindowLogic(Action<TWindow> onFound = null, Action<TWindow> onNotFound = null)
        {
            _onOpened = onFound;
            _onClosed = onNotFound;
        }

        public void OpenIfNoWindow(Func<TWindow> createWindow = null)
        {
            if(_window != null)
                return;

            createWindow ??= () => new TWindow();

            _window = createWindow();
            // A factory that returns null leaves no window, so the next call tries again.
            if (_window != null)
            {
                _window.Closed += Window_Closed;
                _window.Show();
                _onOpened?.Invoke(_window);
            }
        }

        public void BringToForeground()
        {
            _window?.BringToForeground();
        }

        public void Close()
        {
            _window?.Close();
        }

        void Window_Closed(object sender, EventArgs e)
        {
            var window = (TWindow)sender;
            window.Closed -= Window_Closed;
            // Cleared before the callback runs, so the callback can open a new window at once.
            _window = null;
            _onClosed?.Invoke(window);
        }
    }
}
