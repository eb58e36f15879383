/*
 * Handles the -show command by passing WindowManager.ShowAnything to the dispatcher service to
 * invoke on the dispatcher. Nothing is written back to the response writer.
 */
using System;
using System.IO;
using Catel.Services;

namespace TelreRex.Client.Commands;

/// <summary>
/// Shows the window
/// </summary>
[ExternCommand("-show")]
public class ShowCommand : ICommandExecutor
{
	private IWindowManager WindowManager { get; }

	private IDispatcherService DispatcherService { get; }

	public ShowCommand(IWindowManager windowManager, IDispatcherService dispatcherService)
	{
		WindowManager = windowManager ?? throw new ArgumentNullException(nameof(windowManager));
		DispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
	}

	public void Execute(string command, TextWriter responseWriter)
	{
		DispatcherService.BeginInvokeIfRequired(WindowManager.ShowAnything);
	}
}
