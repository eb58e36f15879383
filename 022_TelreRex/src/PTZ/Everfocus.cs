/*
 * Builds Everfocus camera control messages as lower-case hex strings. Movement, preset, menu and
 * home-position requests each choose a command byte and a data byte and pass them to
 * build7ByteCommand, which adds the header, the split device address, a zero byte and a checksum.
 * The only state is the address fixed at construction, and parse_command_preset reads the address
 * and data byte back out of such a string. Autopan and home return null, and position queries and
 * absolute moves return empty command arrays.
 */
using System;
using System.Linq;

namespace TelreRex.PTZ
{
    class Everfocus : IPTZ
    {
        /// <summary>
        /// Indexed directly by the direction number; ptz_dir falls back to the first entry for any
        /// index past the end.
        /// </summary>
        static readonly byte[] ptz_dir_table = new byte[] 
            { 1, 6, 2, 8, 3, 1, 4, 5, 1, 7 };

        public int Address { get; }
        public ProtocolType Type { get; } = ProtocolType.Everfocus;

        public bool IsHomePrepositionSupported { get; } = true;

        public Everfocus(int address)
        {
            Address = address;
        }

        private static byte ptz_dir(int direction)
        {
            if (direction < ptz_dir_table.Length)
            {
                return ptz_dir_table[direction];
            }

            return ptz_dir_table[0];
        }

        /// <summary>
        /// Appends the byte as two lower-case hex digits and adds it to the running checksum, which
        /// wraps modulo 256 because it is a byte.
        /// </summary>
        public static void addByteToCommand(ref string command, ref byte checkSum, byte _byte)
        {
            command += _byte.ToString("x2");
            checkSum += _byte;
        }

        /// <summary>
        /// Produces 14 hex digits: fa, command, address / 32, address % 32, data, a zero byte and
        /// the checksum. The checksum starts at 0xfa, sums the five following bytes with byte
        /// wrap-around and keeps only the low 7 bits. For Address 70 the two address bytes are 2
        /// and 6.
        /// </summary>
        public string build7ByteCommand(byte command, byte data)
        {
            string cmd = "fa";
            byte checkSum = 0xfa;
            byte hb = (byte)(Address / 32);
            byte lb = (byte)(Address % 32);
            addByteToCommand(ref cmd, ref checkSum, command);
            addByteToCommand(ref cmd, ref checkSum, hb);
            addByteToCommand(ref cmd, ref checkSum, lb);
            addByteToCommand(ref cmd, ref checkSum, data);
            addByteToCommand(ref cmd, ref checkSum, 0);
            checkSum = (byte)(checkSum & 0x7f);
            cmd += checkSum.ToString("x2");
            return cmd;
        }

        public string command_pantilt(int direction, int speed)
        {
            // Speed is scaled by 15 and capped at 239: speed 10 gives 150, while speed 16 gives
            // 240 and is cut to 239. Zoom and focus scale their speed the same way.
            return build7ByteCommand(ptz_dir(direction), (byte)Math.Min(speed * 15, 239));
        }

        public string command_zoom(int direction, int speed)
        {
            return build7ByteCommand((direction == 0) ? (byte)12 : (byte)11, (byte)Math.Min(speed * 15, 239));
        }

        public string command_focus(int direction, int speed)
        {
            return build7ByteCommand((direction == 0) ? (byte)14 : (byte)13, (byte)Math.Min(speed * 15, 239));
        }

        public string command_autopan(bool on)
        {
            return null;
        }

        public string command_home()
        {
            return null;
        }

        public string command_preset(int preset_no, bool store)
        {
            // The data byte is the preset number clamped to 1..192, so 0 becomes 1 and 300 becomes
            // 192; store and recall differ only in the command byte.
            return build7ByteCommand((store) ? (byte)117 : (byte)118, (byte)Math.Min(192, Math.Max(1, preset_no)));
        }

        public void get_preset_range(out int max, out int min)
        {
            max = 99;
            min = 1;
        }

        /// <summary>
        /// Reads the layout written by build7ByteCommand: hex characters 4-5 and 6-7 are the two
        /// address bytes, recombined as hb * 32 + lb, and characters 8-9 are the data byte, taken
        /// as the preset. The command byte at characters 2-3 is not checked. A string that is too
        /// short or not hex makes Substring or byte.Parse throw, which is caught and reported as
        /// false.
        /// </summary>
        public bool parse_command_preset(string value, ref int address, ref int preset_no)
        {
            if (value.StartsWith("fa") == false)
            {
               return false;
            }
            try
            {
                byte hb = byte.Parse(value.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
                byte lb = byte.Parse(value.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
                address = hb * 32 + lb;
                preset_no = byte.Parse(value.Substring(8, 2), System.Globalization.NumberStyles.HexNumber);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public string command_menu(PTZProtocolMenuCommands menu_cmd)
        {
            // Every handled menu item shares command byte 0x90 and differs only in the data byte;
            // any other item yields null.
            switch(menu_cmd)
            { 
                case PTZProtocolMenuCommands.ON: return build7ByteCommand(0x90, 0x01);
                case PTZProtocolMenuCommands.OFF: return build7ByteCommand(0x90, 0x02);
                case PTZProtocolMenuCommands.UP: return build7ByteCommand(0x90, 0x03);
                case PTZProtocolMenuCommands.DOWN: return build7ByteCommand(0x90, 0x04);
                case PTZProtocolMenuCommands.LEFT: return build7ByteCommand(0x90, 0x05);
                case PTZProtocolMenuCommands.RIGHT: return build7ByteCommand(0x90, 0x06);
                case PTZProtocolMenuCommands.SELECT: return build7ByteCommand(0x90, 0x07);
                case PTZProtocolMenuCommands.CONFIRM: return build7ByteCommand(0x90, 0x08);
                default: return null;
            }
        }

        /// <summary>
        /// Has no initializer, so it is false; IsCurrentPositionSupported is likewise false and
        /// Extractor is null.
        /// </summary>
        public bool SendStopIfMenuCommandIsProcessed { get; }

        public string command_setHomePosition()
        {
            return build7ByteCommand(0xa4, 0xaa);
        }

        public string command_setHomePositionEnabled(bool homePosEnabled)
        {
            return build7ByteCommand(0xa6, (byte)(homePosEnabled ? 1 : 0));
        }

        public string command_setHomePositionWaitMinutes(int waitMinutes)
        {
            // The wait time is capped at 239, the same ceiling as the speed values.
            return build7ByteCommand(0xa5, (byte)Math.Min(waitMinutes, 239));
        }

        public bool IsCurrentPositionSupported { get; }

        /// <summary>
        /// Position reads and absolute moves produce no commands for this protocol.
        /// </summary>
        public Command[] GetPTZ()
        {
            return new Command[0];
        }

        public Command[] SetPTZ(double pan, double tilt, double zoom)
        {
            return new Command[0];
        }

        public Command[] SetPTZ(double pan, double tilt)
        {
            return new Command[0];
        }

        public Command[] SetRON(int ron)
        {
            return new Command[0];
        }

        public ICoordExtractor Extractor { get; }
    }
}
