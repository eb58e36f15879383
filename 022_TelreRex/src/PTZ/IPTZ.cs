/*
 * One PTZ protocol at a device Address. The command_* methods return command strings for pan,
 * tilt, zoom, focus, presets, menus and home position, while GetPTZ, SetPTZ and SetRON return
 * Command arrays. Extractor reads coordinates back.
 */
using System;

namespace TelreRex.PTZ
{
    internal interface IPTZ
    {
        int Address { get; }

        ProtocolType Type { get; }

        string command_pantilt(int direction, int speed);

        string command_zoom(int direction, int speed);

        string command_focus(int direction, int speed);

        string command_autopan(bool on);

        string command_home();

        string command_preset(int preset_no, bool store);

        /// <summary>
        /// Gives the preset number range through out parameters, with max first and then min.
        /// </summary>
        void get_preset_range(out int max, out int min);

        string command_menu(PTZProtocolMenuCommands menu_cmd);

        bool parse_command_preset(string value, ref int address, ref int preset_no);

        bool SendStopIfMenuCommandIsProcessed { get; }

        bool IsHomePrepositionSupported { get; }

        string command_setHomePosition();
        string command_setHomePositionEnabled(bool homePosEnabled); //Запрет перемещения в HP
        string command_setHomePositionWaitMinutes(int waitMinutes); //Пауза до перемещения в HP

        Command[] GetPTZ();

        Command[] SetPTZ(double pan, double tilt, double zoom);

        Command[] SetPTZ(double pan, double tilt);

        Command[] SetRON(int ron);

        ICoordExtractor Extractor { get; }

        /// <summary>
        /// Pairs with GetPTZ and Extractor for reading the current position.
        /// </summary>
        bool IsCurrentPositionSupported { get; }
    }
}
