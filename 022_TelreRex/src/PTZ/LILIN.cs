/*
 * Encodes LILIN camera control as three bytes written as six lower-case hex digits: the address,
 * then two data bytes, with no header or checksum. Pan-tilt direction and speed, zoom, focus,
 * autopan, presets and menu items each choose their two data bytes. Recall messages raise the
 * address byte by 64, which is how parse_command_preset tells them apart. The only state is the
 * address. Home position, absolute positioning and position reading are not offered and return
 * null or empty command arrays.
 */
using System;
using System.Linq;

namespace TelreRex.PTZ
{
    class LILIN : IPTZ
    {
        private const string hextable = "0123456789abcdef";
        public int Address { get; }
        public ProtocolType Type { get; } = ProtocolType.LILIN;

        public LILIN(int address)
        {
            Address = address;
        }

        /// <summary>
        /// Writes each byte as two hex digits; Address 10 with 0x00 and 0xff gives 0a00ff.
        /// </summary>
        private static string GetMessage(byte address, byte data1, byte data2)
        {
            return string.Format("{0}{1}{2}{3}{4}{5}",
              hextable[address >> 4], hextable[address & 0x0f],
              hextable[data1 >> 4], hextable[data1 & 0x0f],
              hextable[data2 >> 4], hextable[data2 & 0x0f]);
        }

        /// <summary>
        /// Directions 2, 4, 6 and 8 map to the single bits 8, 2, 1 and 4. Each diagonal is the OR
        /// of its two neighbours, so direction 1 gives 8 | 2 = 10. Direction 5 or any unlisted
        /// value gives 0.
        /// </summary>
        private static byte ptz_dir(int direction)
        {
            byte dir;
            switch (direction)
            {
                case 1:
                    dir = 10;
                    break;
                case 2:
                    dir = 8;
                    break;
                case 3:
                    dir = 9;
                    break;
                case 4:
                    dir = 2;
                    break;
                case 6:
                    dir = 1;
                    break;
                case 7:
                    dir = 6;
                    break;
                case 8:
                    dir = 4;
                    break;
                case 9:
                    dir = 5;
                    break;
                default:
                    dir = 0;
                    break;
            }
            return dir;
        }

        public string command_pantilt(int direction, int speed)
        {
            byte cmd = 0x00;
            byte data = 0x80;

            // Speed is halved and clamped to 1..7, then written into both 3-bit fields below the
            // 0x80 bit. Speed 10 halves to 5 and gives data 0xad; speed 1 halves to 0, is raised
            // to 1, and gives 0x89.
            if (speed > 0)
            {
                cmd = ptz_dir(direction);
                speed >>= 1;
                if (speed > 7)
                {
                    speed = 7;
                }
                else if (speed == 0)
                {
                    speed = 1;
                }
                data |= (byte)((speed << 3) | speed);
            }

            // Zero speed, or a direction ptz_dir does not know, leaves cmd at 0 and sends the
            // 0x00, 0xff stop message shared with zoom and focus.
            if (cmd == 0)
            {
                return GetMessage((byte)Address, cmd, 0xff);
            }
            return GetMessage((byte)Address, cmd, data);
        }

        public string command_zoom(int direction, int speed)
        {
            if (speed == 0)
            {
                return GetMessage((byte)Address, 0x00, 0xff);
            }

            // Direction 1 sends 0x10 and any other direction sends 0x20; focus picks 0x80 and 0x40
            // the same way.
            if (direction == 1)
            {
                return GetMessage((byte)Address, 0x10, 0xff);
            }
            return GetMessage((byte)Address, 0x20, 0xff);
        }

        public string command_focus(int direction, int speed)
        {
            if (speed == 0)
            {
                return GetMessage((byte)Address, 0x00, 0xff);
            }

            byte cmd = (direction == 1) ? (byte)0x80 : (byte)0x40;
            return GetMessage((byte)Address, cmd, 0xff);
        }

        public string command_autopan(bool on)
        {
            return (on) ? GetMessage((byte)Address, 0x00, 0x0a) : GetMessage((byte)Address, 0x00, 0xd2);
        }

        public string command_home()
        {
            return null;
        }

        /// <summary>
        /// The number is clamped to 0..63. Storing sends a fixed message addressed at Address + 128
        /// with data 0x03 and 0xff. Only recall carries the clamped number, addressed at Address +
        /// 64 with a zero second byte.
        /// </summary>
        public string command_preset(int preset_no, bool store)
        {
            preset_no = Math.Max(0, Math.Min(preset_no, 63));

            if (store)
            {
                return GetMessage((byte)(Address + 128), 0x03, 0xff);
            }
            return GetMessage((byte)(Address + 64), (byte)preset_no, 0x00);
        }

        public void get_preset_range(out int max, out int min)
        {
            max = 99;
            min = 1;
        }

        /// <summary>
        /// Only a first byte from 65 to 128 counts as a recall. The address is that byte less 64
        /// and the preset is the second byte, so 4a0500 gives address 10 and preset 5. Other first
        /// bytes return false, and short or non-hex input is caught and also gives false.
        /// </summary>
        public bool parse_command_preset(string value, ref int address, ref int preset_no)
        {
            bool res = false;

            try
            {
                int _address = int.Parse(value.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                if (_address > 64 && _address < 129)
                {
                    int _preset_no = int.Parse(value.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                    address = _address - 64;
                    preset_no = _preset_no;
                    res = true;
                }
            }
            catch
            {
                return false;
            }

            return res;
        }

        /// <summary>
        /// Menu navigation reuses pan-tilt at speed 1, which the speed rule turns into data 0x89;
        /// only menu on and off have their own messages.
        /// </summary>
        public string command_menu(PTZProtocolMenuCommands cmd)
        {
            switch (cmd)
            {
                case PTZProtocolMenuCommands.ON: return GetMessage((byte)Address, 0x00, 0x06);
                case PTZProtocolMenuCommands.OFF: return GetMessage((byte)Address, 0x00, 0x03);
                case PTZProtocolMenuCommands.DOWN: return command_pantilt((int)Direction.Down, 1);
                case PTZProtocolMenuCommands.LEFT: return command_pantilt((int)Direction.Left, 1);
                case PTZProtocolMenuCommands.RIGHT: return command_pantilt((int)Direction.Right, 1);
                case PTZProtocolMenuCommands.UP: return command_pantilt((int)Direction.Up, 1);
                default: return null;
            }
        }

        /// <summary>
        /// These flags have no initializers, so they are false, and Extractor is null.
        /// </summary>
        public bool SendStopIfMenuCommandIsProcessed { get; }

        public bool IsHomePrepositionSupported { get; }

        public bool IsCurrentPositionSupported { get; }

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
