using System;

namespace TelreRex.PTZ
{
    class DTRX : IPTZ
    {
        public int Address { get; }

        public ProtocolType Type { get; } = ProtocolType.DTRX;

        public DTRX(int address)
        {
            Address = address;
        }

        /*
         * protocol DTRX
         * (partial)
         *  8-09: Zoom
         * 
         * заголовок: [8+n]
         * 
         * 10: Pan stop
         * 16(func 6): Pan Left
         * 15(ftun 5): Pan Left Up
         * 14(func 4): Pan Up
         * 17(func 7): Pan Right Up
         * 13(func 3): Pan Right
         * 18(func 8): Pan Right Down
         * 11(func 1): Pan Down
         * 12(func 2): Pan Left Down
         * 
         * 19: Tilt stop
         * 30: Zoom stop
         * 09: ZoomIn
         * 0a: ZoomOut
         * 31: Focus stop
         * 0b: FocusNear
         * 0c: FocusFar
         * 32: Iris stop
         * 0d: IrisOpen
         * 0e: IrisClose
         * 
         * 0e: auto pan on/off
         *
         */

        const string hextable = "0123456789abcdef";

        // workaround
        private static string common_prefix(int address)
        {
            // Setting the high bit forms the header byte 0x80 + n. Addresses above 127 index past
            // hextable and throw.
            address |= 0x80;
            return $"{hextable[address >> 4]}{hextable[address & 0x0f]}";
        }

        // workaround
        private static String ptz_dir(int direction)
        {
            // Numeric keypad directions map to the codes in the protocol table above. 5 and any
            // unknown value map to "19", the tilt stop code.
            switch (direction)
            {
                case 1: return "16";
                case 2: return "15";
                case 3: return "14";
                case 4: return "17";
                case 6: return "13";
                case 7: return "18";
                case 8: return "11";
                case 9: return "12";
                default: return "19";
            }
        }

        public string command_pantilt(int direction, int speed)
        {
            // A speed of 0 turns the direction into 0, which ptz_dir maps to the stop code.
            if (speed == 0)
                direction = 0;
            return $"{common_prefix(Address)}{ptz_dir(direction)}";
        }

        public string command_zoom(int direction, int speed)
        {
            if (speed == 0)
                return $"{common_prefix(Address)}30";
            // Any non-zero direction zooms in ("09"). Only 0 zooms out ("0a").
            return direction != 0 ? $"{common_prefix(Address)}09" : $"{common_prefix(Address)}0a";
        }

        public string command_focus(int direction, int speed)
        {
            // The stop code here is the focus stop "31" listed above.
            if (speed == 0)
                return $"{common_prefix(Address)}31";
            return direction != 0 ? $"{common_prefix(Address)}0c" : $"{common_prefix(Address)}0b";
        }

        public string command_autopan(bool on)
        {
            // The same toggle code is sent whatever the value of on, so the camera's state decides
            // whether auto pan turns on or off.
            return $"{common_prefix(Address)}0e";
        }

        public string command_home()
        {
            return null;
        }

        public string command_preset(int preset_no, bool store)
        {
            return null;
        }

        public void get_preset_range(out int max, out int min)
        {
            max = 99; min = 1;
        }

        public bool parse_command_preset(string value, ref int address, ref int preset_no)
        {
            return false;
        }

        public string command_menu(PTZProtocolMenuCommands menu_cmd)
        {
            return null;
        }

        public bool SendStopIfMenuCommandIsProcessed => false;


        public bool IsHomePrepositionSupported => false;

        public bool IsCurrentPositionSupported => false;

        public string command_setHomePosition()
        {
            return null;
        }

        public string command_setHomePositionEnabled(bool homePosEnabled)
        {
            return null;
        }
        public string command_setHomePositionWaitMinutes(int waitMinutes)
        {
            return null;
        }

        /// <summary>
        /// PTZ-блок в настоящий момент не поддерживает передачу команд 
        /// поворотов или приближения. Следовательно, 
        /// используются стандартные только команды command
        /// </summary>
        public Command[] GetPTZ()
        {
            return new Command[] { };
        }

        /// <summary>
        /// PTZ-блок в настоящий момент не поддерживает передачу команд 
        /// поворотов или приближения. Следовательно, 
        /// используются стандартные только команды command
        /// </summary>
        public Command[] SetPTZ(double pan, double tilt, double zoom)
        {
            return new Command[] { };
        }

        /// <summary>
        /// PTZ-блок в настоящий момент не поддерживает передачу команд 
        /// поворотов или приближения. Следовательно, 
        /// используются стандартные только команды command
        /// </summary>
        public Command[] SetPTZ(double pan, double tilt)
        {
            return new Command[] { };
        }

        /// <summary>
        /// PTZ-блок в настоящий момент не поддерживает передачу команд 
        /// поворотов или приближения. Следовательно, 
        /// используются стандартные только команды command
        /// </summary>
        public Command[] SetRON(int ron)
        {
            return new Command[] { };
        }

        public ICoordExtractor Extractor { get; }
    }
}
