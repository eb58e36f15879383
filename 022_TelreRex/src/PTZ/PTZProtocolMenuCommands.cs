/*
 * Menu keys passed to IPTZ.command_menu, running in order from STOP (0) to CONFIRM (14).
 */
namespace TelreRex.PTZ
{
    internal enum PTZProtocolMenuCommands : int
    {
        STOP = 0,
        ON,
        OFF,
        ON_OFF,
        UP,
        RIGHT,
        DOWN,
        LEFT,
        SET,
        RET,
        SUBMENU2,
        MENU_ON,
        ESC,
        SELECT,
        CONFIRM
    }
}
