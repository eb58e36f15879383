/*
 * Opens any number of windows of one type and keeps each in a list only while it is open; the
 * window's Closed handler removes it. OpenOnTimeAsync shows a window and closes it after a delay
 * unless cancellation was requested.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using MahApps.Metro.Controls;

namespace TelreRex.Client.Services
{
    internal class MultiWindowLogic<TWindow> where TWindow : MetroWindow, new()
    {
        /// <summary>
        /// Holds a reference to every open window created here until that window closes.
        /// </summary>
        readonly List<TWindow> _windows = new List<TWindow>();

        public async void OpenOnTimeAsync(TimeSpan duration, Func<TWindow> createWindow, CancellationToken cancellationToken)
        {
            var window = CreateWindow(createWindow);
            window.Show();
            try
            {
                // ConfigureAwait(true) resumes on the captured context, so Close runs on the
                // thread that showed the window. Cancellation and other errors from the delay are
                // swallowed by the catch below.
                await Task
                    .Delay(duration, cancellationToken)
                    .ConfigureAwait(true);
            }
            catch (Exception)
            {
                // ignored
            }
            finally
            {
                // After cancellation the window stays open and is left to whoever cancelled.
                if(!cancellationToken.IsCancellationRequested)
                    window.Close();
            }
        }

        public void OpenWindow(Func<TWindow> createWindow = null)
        {
            CreateWindow(createWindow).Show();
        }

        TWindow CreateWindow(Func<TWindow> createWindow)
        {
            // A null factory falls back to the type's parameterless constructor.
            createWindow ??= () => new TWindow();

            var window = createWindow();
            _windows.Add(window);
            window.Closed += Window_Closed;

            return window;
        }

        void Window_Closed(object sender, EventArgs e)
        {
            var window = (TWindow)sender;
            window.Closed -= Window_Closed;
            _windows.Remove(window);
        }
    }
}
