/*
 * Handles "joystick_debug" by flipping the gamepad service's debug mode and writing whether it is
 * now on or off; any arguments are ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TelreRex.Client.GamePad;

namespace TelreRex.Client.Commands;

[ExternCommand(CommandName)]
public class JoystickDebugCommand : CommandWithArgsExecutor
{
    private const string CommandName = "joystick_debug";

    private IGamePadService GamePadService { get; }

    public JoystickDebugCommand(IGamePadService gamePadService)
    {
        GamePadService = gamePadService ?? throw new ArgumentNullException(nameof(gamePadService));
    }

    
    protected override void Execute(string commandName, IReadOnlyList<string> commandArgs, TextWriter textWriter)
    {
        // Each call toggles the mode, so two calls in a row restore the starting state.
        bool value = !GamePadService.GamePadDebugMode;
        GamePadService.GamePadDebugMode = value;

        var message = value
            ? "Joystick debug mode turn on"
            : "Joystick debug mode turn off";
        textWriter.WriteLine(message);
    }
}
