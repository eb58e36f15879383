/*
 * Handles "pop_message", which needs one argument and shows it as a pop-up message on the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Catel.Services;

namespace TelreRex.Client.Commands;

[ExternCommand(CommandName, CommandSignature = "pop_message [msg]")]
public class PopMessageCommand : CommandWithArgsExecutor
{
    private const string CommandName = "pop_message";

    private IWindowManager WindowManager { get; }
    private IDispatcherService DispatcherService { get; }

    public PopMessageCommand(IWindowManager windowManager, IDispatcherService dispatcherService)
    {
        WindowManager = windowManager ?? throw new ArgumentNullException(nameof(windowManager));
        DispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
    }

    protected override int NeededCommandArgsCount => 1;

    protected override void Execute(string commandName, IReadOnlyList<string> commandArgs, TextWriter textWriter)
    {
        // BeginInvoke only queues the work. Execute returns, and the command counts as successful,
        // before the message is shown; errors inside the queued action never reach the caller.
        DispatcherService.BeginInvoke(() =>
        {
            // Literal backslash-r-backslash-n text in the argument becomes a real line break, so
            // one argument can hold several lines.
            WindowManager.PopMessage(commandArgs[0].Replace("\\r\\n", "\r\n"));
        });
    }
}
