/*
 * Sets up the client's logging, an optional diagnostic console and a periodic trace log, and
 * drives them through the application's lifecycle. The constructor needs the dependency resolver
 * and the dispatcher. It creates the log system in a folder named after the start time and, only
 * if a file named console exists in the working directory, creates the console and adds it as a
 * log provider. The host then calls RegisterServices and OnLoaded, which runs commands from that
 * file and starts tracing. OnActivated and OnDeactivated bind the console hotkey while the window
 * is active, OnExitApp stops tracing and prunes old logs, and Dispose comes last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Catel.IoC;
using Catel.Services;
using Microsoft.Extensions.Logging;
using TelreRex.Client.Commands;
using TelreRex.Client.Models;
using TelreRex.ConsoleWindow;
using TelreRex.Logging;

namespace TelreRex.Client.TraceSystem
{
    using HotKey = TelreRex.ConsoleWindow.HotKey;

    internal class TraceSystem : IDisposable
    {
        /// <summary>
        /// Log folders whose last write time is older than this are deleted on exit.
        /// </summary>
        private static readonly TimeSpan MaxLogsLifeTime = TimeSpan.FromDays(7);

        public bool IsDebug
        {
            get { return false; }
        }
        public ICommandsListener ConsoleCommandsListener { get; }
        public ILogger AppLogger { get; }

        private readonly TelreRexLogSystem _logSystem;
        private bool _isConsoleEnabled;
        private IConsole _console;
        private ConsoleOutputWriter _consoleOutputWriter;
        private HotKey _hotKeys;
        private AppInformation AppInformation { get; }
        private IDispatcherProviderService DispatcherProviderService { get; }
        private readonly TraceLog _traceLog;

        public TraceSystem(AppInformation appInformation)
        {
            AppInformation = appInformation ?? throw new ArgumentNullException(nameof(appInformation));
            var dependencyResolver = this.GetDependencyResolver();
            DispatcherProviderService =
                dependencyResolver.Resolve<IDispatcherProviderService>()
                ?? throw new ArgumentNullException(nameof(IDispatcherProviderService));

            string logDirectory = GetLogsDirectoryPath(AppInformation, DateTime.Now);
            _logSystem = new TelreRexLogSystem(logDirectory, IsDebug);

            // This call must follow the creation of _logSystem, because the console is added to it
            // as a provider. It must also precede the listener choice below, which depends on
            // _console.
            CreateConsoleSystemIfNeed();

            ConsoleCommandsListener = _console == null
                ? new EmptyCommandsListener()
                : new ConsoleCommandsListener(_console);

            AppLogger = _logSystem.CreateLogger("App");

            _traceLog = new TraceLog(_logSystem.CreateLogger("Tracing"), IsDebug);
        }

        public void RegisterServices(IServiceLocator serviceLocator)
        {
            // Registered as instances, so resolvers receive these same objects; the console is
            // registered only when it was created.
            serviceLocator.RegisterInstance<ILoggerFactory>(_logSystem);
            if (_isConsoleEnabled)
            {
                serviceLocator.RegisterInstance<IConsole>(_console);
            }

            serviceLocator.RegisterInstance<ITraceLog>(_traceLog);
        }

        public void OnLoaded()
        {
            if (IsDebug && _console != null)
            {
                _console.Show();
                ((ConsoleCommandsListener)ConsoleCommandsListener).InitializeCommands();
            }

            ExecuteInitialCommands();

            _traceLog.StartTracing();
        }

        public void OnActivated()
        {
            // Skips repeated activations so the hotkey is registered only once; without a console
            // there is nothing for the key to toggle.
            if (!_isConsoleEnabled || _hotKeys != null)
            {
                return;
            }

            var mainWindow = Application.Current.MainWindow;
            // The main window may not exist yet; since _hotKeys stays null, the next activation
            // tries again.
            if (mainWindow == null)
            {
                return;
            }

            // The tilde key without modifiers is held only while the app is active, and
            // OnDeactivated releases it.
            _hotKeys = new HotKey(ModifierKeys.None, Key.OemTilde, mainWindow);
            _hotKeys.HotKeyPressed += OnHotKeyPressed;

            if (_console != null)
            {
                _console.TopMost = true;
            }
        }

        public void OnDeactivated()
        {
            if (!_isConsoleEnabled || _hotKeys == null)
            {
                return;
            }

            _hotKeys.HotKeyPressed -= OnHotKeyPressed;
            _hotKeys.Dispose();
            _hotKeys = null;

            if (_console != null)
            {
                _console.TopMost = false;
            }
        }

        public void OnExitApp()
        {
            _traceLog.StopTracing();
            _logSystem.OpenErrorsLogIfNeed();
            TryRemoveOldLogs(MaxLogsLifeTime);
        }

        public void Dispose()
        {
            // The hotkey is released first; OnDeactivated returns at once when none is held.
            OnDeactivated();

            _traceLog.Dispose();
            _consoleOutputWriter?.Dispose();
            _logSystem.Dispose();
            _console?.Dispose();
        }

        private void TryRemoveOldLogs(TimeSpan maxLogsLifeTime)
        {
            // Only direct subdirectories of the logs folder are checked, each by its own last
            // write time, e.g. a folder last written eight days ago exceeds the seven-day limit.
            string[] subDirectories = Directory.GetDirectories(AppInformation.LogsSettingsDirectory);
            var outDated = new List<string>();
            var now = DateTime.Now;
            foreach (string subDirectory in subDirectories)
            {
                try
                {
                    var lastModified = Directory.GetLastWriteTime(subDirectory);
                    if ((now - lastModified) > maxLogsLifeTime)
                    {
                        outDated.Add(subDirectory);
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            // Candidates are collected first and then deleted one by one, so a locked or
            // unreadable folder is skipped without stopping the rest.
            foreach (string directory in outDated)
            {
                try
                {
                    Directory.Delete(directory, true);
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }

        private void ExecuteInitialCommands()
        {
            string[] commands = ReadConsoleFile();
            if (commands == null || commands.Length == 0)
            {
                return;
            }

            // Commands run only when the console exists, since otherwise the listener is the empty
            // one.
            if (ConsoleCommandsListener is ConsoleCommandsListener consoleCommandsListener)
            {
                AppLogger.Info("Console file exists and not empty. Try to execute commands.");
                // Lines are trimmed, and a failing command is ignored so the later lines still
                // run.
                var formattedCommands = commands
                    .Select(s => s.Trim());
                foreach (string command in formattedCommands)
                {
                    try
                    {
                        consoleCommandsListener.ExecuteCommand(this, command);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }
        }

        private string[] ReadConsoleFile()
        {
            try
            {
                // A relative path, resolved against the current working directory.
                if (File.Exists("console"))
                {
                    return File.ReadAllLines("console");
                }

                if (File.Exists(@"C:\1\console"))
                {
                    return File.ReadAllLines(@"C:\1\console");
                }
            }
            catch (Exception exception)
            {
                // Read errors are logged and end in null, which the caller treats like an empty
                // file.
                AppLogger.Error(exception, "Error while executing commands in console file");
            }

            return null;
        }

        private void OnHotKeyPressed(HotKey obj)
        {
            if (!_isConsoleEnabled)
            {
                return;
            }

            // The same key toggles the console: it hides a shown console and shows a hidden one.
            if (_console?.IsShowed ?? false)
            {
                _console?.Hide();
                return;
            }

            _console?.Show();
        }

        private void CreateConsoleSystemIfNeed()
        {
            if (_console != null)
            {
                return;
            }

            if (!IsConsoleFileExists())
            {
                return;
            }

            _isConsoleEnabled = true;
            // The cast expects GetCurrentDispatcher to return a WPF Dispatcher.
            _console = ConsoleFactory.Create((Dispatcher)DispatcherProviderService.GetCurrentDispatcher());
            _logSystem.AddProvider(_console);

            if (!IsDebug)
            {
                return;
            }

            // Console output redirection is set up only in debug mode.
            _consoleOutputWriter = new ConsoleOutputWriter(_console, "!stdOut");
            _consoleOutputWriter.Enable();
        }

        private bool IsConsoleFileExists()
        {
            return File.Exists("console");
        }

        private string GetLogsDirectoryPath(AppInformation appInformation, DateTime startTime)
        {
            // hh is the 12-hour clock hour, so starts at 2 AM and 2 PM both produce the hour text
            // 02.
            return Path.Combine(appInformation.LogsSettingsDirectory, startTime.ToString("yyyy-MM-dd#hh_mm_ss"));
        }
    }
}
