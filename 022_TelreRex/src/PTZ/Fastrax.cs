/*
 * Encodes Fastrax camera control as frames that begin with 0xa5 and carry 0x55 before a final sum
 * checksum. Movement, zoom, focus, preset, home and menu requests are returned as hex strings
 * built by GetMessage. Position queries and absolute moves are returned as raw byte arrays wrapped
 * in Command objects. The nested ResponseAnalyzer, exposed as Extractor, turns a position reply
 * back into pan and tilt degrees using the same 3200 units per 30 degrees scale that
 * SetPTZInternal uses when sending. SetPTZ remembers the last zoom in prevZoom so the two-argument
 * overload can repeat it.
 */
using System;

namespace TelreRex.PTZ
{
    class Fastrax : IPTZ
    {
        private const string hextable = "0123456789abcdef";
        /// <summary>
        /// Holds the last zoom passed to the three-argument SetPTZ; it starts at 1, the zoom that
        /// SetPTZInternal maps to position 0.
        /// </summary>
        private double prevZoom = 1;
        public int Address { get; }
        public ProtocolType Type { get; } = ProtocolType.Fastrax;

        public ICoordExtractor Extractor { get; } = new ResponseAnalyzer();

        /// <summary>
        /// Masks passed along with the query and move commands. The first byte of the get mask,
        /// 0xC5 (197), is also the header that ResponseAnalyzer requires in a reply.
        /// </summary>
        internal static readonly byte[] cmdMaskGetPTZ = { 0xC5, 0x2A, 0x2A, 0x2A, 0x2A, 0x2A, 0x2A, 0x2A };
        internal static readonly byte[] cmdMaskSetPTZ = { 0xCC, 0x2A, 0x2A, 0x2A, 0x2A, 0x2A, 0x2A, 0x2A };

        public Fastrax(int address)
        {
            Address = address;
        }

        /// <summary>
        /// Hex-encodes address, command, data1, data2, end and checksum after the fixed a5 prefix,
        /// 14 lower-case digits in all. The checksum is 0xa5 plus the five bytes, wrapped to a
        /// byte.
        /// </summary>
        private static string GetMessage(byte address, byte command, byte data1, byte data2, byte end)
        {
            byte checkSum = (byte)(0xa5 + address + command + data1 + data2 + end);
            return string.Format("a5{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}",
              hextable[address >> 4], hextable[address & 0x0f],
              hextable[command >> 4], hextable[command & 0x0f],
              hextable[data1 >> 4], hextable[data1 & 0x0f],
              hextable[data2 >> 4], hextable[data2 & 0x0f],
              hextable[end >> 4], hextable[end & 0x0f],
              hextable[checkSum >> 4], hextable[checkSum & 0x0f]);
        }

        /// <summary>
        /// Builds one byte from two nibbles in which 8 is the resting value: depending on the
        /// direction, each nibble becomes 8 - speed, 8 or 8 + speed. Direction 1 at speed 3 gives
        /// 0x55, direction 9 at speed 7 gives 0xff, and direction 2 at speed 7 gives 0x81.
        /// Direction 5 or any unlisted value keeps 0x88, which holds both nibbles at rest.
        /// </summary>
        private static byte ptz_dir(int direction, int speed)
        {
            speed = Math.Min(speed, 7);
            int d = 0x88;
            switch (direction)
            {
                case 1:
                    d = (8 - speed) << 4 | (8 - speed);
                    break;
                case 2:
                    d = 0x80 | (8 - speed);
                    break;
                case 3:
                    d = ((speed + 8) << 4) | (8 - speed);
                    break;
                case 4:
                    d = (8 - speed) << 4 | 8;
                    break;
                case 6:
                    d = ((speed + 8) << 4) | 8;
                    break;
                case 7:
                    d = (8 - speed) << 4 | (speed + 8);
                    break;
                case 8:
                    d = 0x80 | (speed + 8);
                    break;
                case 9:
                    d = (speed + 8) << 4 | (speed + 8);
                    break;
            }
            return (byte)d;
        }

        public string command_pantilt(int direction, int speed)
        {
            speed = Math.Min(speed, 7);
            // Speed 0 sends the stop message, command 0x0d with data 0x88; zoom and focus send the
            // same message to stop.
            if (speed == 0)
            {
                return GetMessage((byte)Address, 0x10, 0x0d, 0x88, 0x55);
            }
            byte cmd = 0x0d;
            if (speed == 0xf)
                cmd = 0x4d;
            else if (speed > 7)
                speed = 7;
            return GetMessage((byte)Address, 0x10, cmd, ptz_dir(direction, speed), 0x55);
        }

        public string command_zoom(int direction, int speed)
        {
            speed = Math.Min(speed, 7);
            if (speed == 0)
            {
                return GetMessage((byte)Address, 0x10, 0x0d, 0x88, 0x55);
            }
            if (direction == 1)
            {
                return GetMessage((byte)Address, 0x10, 0x0e, 0x88, 0x55);
            }
            return GetMessage((byte)Address, 0x10, 0x0c, 0x88, 0x55);
        }

        public string command_focus(int direction, int speed)
        {
            speed = Math.Min(speed, 7);
            if (speed == 0)
            {
                return GetMessage((byte)Address, 0x10, 0x0d, 0x88, 0x55);
            }
            if (direction == 1)
            {
                return GetMessage((byte)Address, 0x10, 0x03, 0x88, 0x55);
            }
            return GetMessage((byte)Address, 0x10, 0x04, 0x88, 0x55);                       
        }

        public string command_autopan(bool on)
        {
            return null;
        }

        public string command_home()
        {
            return GetMessage((byte)Address, 0x1d, 0x80, 0x80, 0x55);
        }

        /// <summary>
        /// The preset number is split into its high and low nibble, each ORed with 0x80, so preset
        /// 25 (0x19) gives 0x81 and 0x89. Only bits 0-7 are kept, which means numbers 0..255 are
        /// encoded exactly. Command 0x27 stores and 0x11 recalls.
        /// </summary>
        public string command_preset(int preset_no, bool store)
        {
            if (store)
            {
                return GetMessage((byte)Address, 0x27, (byte)(0x80 | ((preset_no >> 4) & 0x0f)), (byte)(0x80 | (preset_no & 0x0f)), 0x55);
            }
            else
            {
                return GetMessage((byte)Address, 0x11, (byte)(0x80 | ((preset_no >> 4) & 0x0f)), (byte)(0x80 | (preset_no & 0x0f)), 0x55);
            }
        }

        public void get_preset_range(out int max, out int min)
        {
            max = 99;
            min = 1;
        }

        /// <summary>
        /// Accepts only recall messages: the a5 prefix and command 11 at characters 4-5. The
        /// address comes from characters 2-3. The preset is rebuilt from the second hex digit of
        /// each data byte (characters 7 and 9), which drops the 8 high digits that command_preset
        /// added, so a recall of 25 parses back to 25. Short or non-hex strings are caught and give
        /// false.
        /// </summary>
        public bool parse_command_preset(string value, ref int address, ref int preset_no)
        {
            if (value.StartsWith("a5") == false)
            {
                return false;
            }

            if (value.Substring(4, 2) != "11") //service or command code
            {
                return false;
            }

            try
            {                
                address = int.Parse(value.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);

                int d1 = int.Parse(value.Substring(7, 1), System.Globalization.NumberStyles.HexNumber);
                int d2 = int.Parse(value.Substring(9, 1), System.Globalization.NumberStyles.HexNumber);
                preset_no = ((d1 << 4) | d2);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Menu navigation reuses pan-tilt moves at speed 7 and shares their encoding. Menu on and
        /// escape have their own commands, and any other item returns null.
        /// </summary>
        public string command_menu(PTZProtocolMenuCommands menu_cmd)
        {
            string command = null;

            switch (menu_cmd)
            {
                case PTZProtocolMenuCommands.UP:
                    command = command_pantilt((int)Direction.Up, 7);
                    break;
                case PTZProtocolMenuCommands.RIGHT:
                    command = command_pantilt((int)Direction.Right, 7);
                    break;
                case PTZProtocolMenuCommands.DOWN:
                    command = command_pantilt((int)Direction.Down, 7);
                    break;
                case PTZProtocolMenuCommands.LEFT:
                    command = command_pantilt((int)Direction.Left, 7);
                    break;
                case PTZProtocolMenuCommands.MENU_ON:
                    command = GetMessage((byte)Address, 0x19, 0x80, 0x80, 0x55);
                    break;
                case PTZProtocolMenuCommands.ESC:
                    command = GetMessage((byte)Address, 0x1f, 0x80, 0x80, 0x55);
                    break;
            }

            return command;            
        }

        /// <summary>
        /// These are constant flags for callers: menu commands are not followed by a stop,
        /// home-position commands are not offered, and position reading is offered through GetPTZ
        /// and Extractor.
        /// </summary>
        public bool SendStopIfMenuCommandIsProcessed => false;

        public bool IsHomePrepositionSupported => false;

        public bool IsCurrentPositionSupported => true;

        public string command_setHomePosition()
        {
            //not supported
            return null;
        }

        public string command_setHomePositionEnabled(bool homePosEnabled)
        {
            //not supported
            return null;
        }

        public string command_setHomePositionWaitMinutes(int waitMinutes)
        {
            //not supported
            return null;
        }

        public Command[] GetPTZ()
        {           
            // The query frame is built as a byte array through GetSmallCommand rather than as hex
            // text.
            var reqBytes = GetSmallCommand(Address, 0x40, 0x80, 0x88);

            return new Command[]
            {
                new Command(reqBytes, cmdMaskGetPTZ, 250000,1,2, 1)
            };
        }

        public Command[] SetPTZ(double pan, double tilt, double zoom)
        {
            // Stored before the frame is built, so a later SetPTZ(pan, tilt) repeats this zoom.
            prevZoom = zoom;
            var content = SetPTZInternal(Address, pan, tilt, zoom);
            return new Command[]
            {
                new Command(content, cmdMaskSetPTZ, 250000,1,2, 1)
            };
        }

        public Command[] SetPTZ(double pan, double tilt)
        {
            return SetPTZ(pan, tilt, prevZoom);
        }

        public Command[] SetRON(int ron)
        {
            return new Command[0];
        }

        private byte[] SetPTZInternal(int address, double pan, double tilt, double zoom)
        {
            //min 1, max 18
            int maxZoom = 18;
            //max 16384
            int zoomRange = 16384;

            // Pan is cut to whole degrees before reducing modulo 360, then set at 3200 units per
            // 30 degrees; 90.7 gives 9600. A negative pan is moved up by 360 degrees (38400), the
            // 0 to 360 range that position replies are read in.
            int panpos = (int)Math.Floor(((int)pan % 360) * 3200 / 30.0);
            if (panpos < 0) panpos += 38400;

            // Tilt uses the same scale as pan (320 / 3 equals 3200 / 30) but keeps fractions of a
            // degree and applies no modulo. A negative result is stored as 16-bit two's
            // complement, so -15 degrees gives -1600 and then 63936.
            int tiltpos = (int)Math.Floor(tilt * 320 / 3.0);
            if (tiltpos < 0) tiltpos += 65536;

            // A zoom at or above 18 is pinned to 16384. Below that the mapping is linear with zoom
            // 1 at position 0, so zoom 9.5 gives 8.5 * 16384 / 17 = 8192.
            int zoompos = zoomRange;
            if (zoom < maxZoom)
                zoompos = (int)Math.Floor((zoom - 1) * (zoomRange) / (maxZoom - 1));


            byte[] cmd = new byte[11];

            // Each position is sent as two bytes, high byte first; pan 9600 becomes 37 and 128.
            byte data1 = (byte)(panpos / 256);
            byte data2 = (byte)(panpos % 256);
            byte data3 = (byte)(tiltpos / 256);
            byte data4 = (byte)(tiltpos % 256);
            byte data5 = (byte)(zoompos / 256);
            byte data6 = (byte)(zoompos % 256);

            // The checksum is the byte-wrapped sum of every preceding frame byte, the same rule
            // GetMessage and GetSmallCommand use.
            byte crc = (byte)(0xa5 + address + 0x41
                    + data1
                    + data2
                    + data3
                    + data4
                    + data5
                    + data6
                    + 0x55);

            cmd[0] = 0xa5;
            cmd[1] = (byte)address;
            cmd[2] = 0x41;

            cmd[3] = data1;
            cmd[4] = data2;
            cmd[5] = data3;
            cmd[6] = data4;
            cmd[7] = data5;
            cmd[8] = data6;
            cmd[9] = 0x55;
            cmd[10] = crc;

            return cmd;
        }

        /// <summary>
        /// Raw-byte counterpart of GetMessage: a5, address, command, two data bytes, 0x55, and the
        /// byte-wrapped sum of those six.
        /// </summary>
        private byte[] GetSmallCommand(int address, byte cmd, byte data1, byte data2)
        {
            byte[] cmdarr = new byte[7];
            byte crc = (byte)(0xa5 + address + cmd + data1 + data2 + 0x55);

            cmdarr[0] = 0xa5;
            cmdarr[1] = (byte)address;
            cmdarr[2] = cmd;
            cmdarr[3] = data1;
            cmdarr[4] = data2;
            cmdarr[5] = 0x55;
            cmdarr[6] = crc;

            return cmdarr;
        }

        /// <summary>
        /// Decodes a position reply. Byte 0 must be 0xC5, and bytes 1-2 and 3-4 hold pan and tilt
        /// as high-byte-first 16-bit values, so the reply must hold at least five bytes.
        /// </summary>
        private class ResponseAnalyzer : ICoordExtractor
        {
            public bool GetCoords(byte[] data, out double pan, out double tilt)
            {
                // Both checks below throw rather than return false, so the method returns true
                // whenever it returns.
                pan = -1000.0;
                tilt = -1000.0;

                if (data[0] != 197) throw new Exception("Неправильный заголовок.");
                // A reply that equals the whole mask, 0xC5 followed only by 0x2A bytes, is
                // rejected as no valid answer.
                if (Array_Equals(data, Fastrax.cmdMaskGetPTZ)) throw new Exception("Невеный формат ответа от управляемой камеры, либо нет связи.");

                pan = WheelPositionToDegree(256 * data[1] + data[2]);
                tilt = TiltPositionToDegree(256 * data[3] + data[4]);

                return true;
            }

            private static bool Array_Equals(byte[] arr1, byte[] arr2)
            {
                if (arr1.Length != arr2.Length)
                {
                    return false;
                }

                for (int i = 0; i < arr1.Length; i++)
                {
                    if (arr1[i] != arr2[i])
                        return false;
                }

                return true;
            }

            /// <summary>
            /// Reverses the pan encoding: 9600 gives 90 degrees.
            /// </summary>
            private static double WheelPositionToDegree(int position)
            {
                return position * 30.0 / 3200.0;
            }

            private static double TiltPositionToDegree(int position)
            {                
                int res;

                // Values from 61440 upward are taken as negative tilt, which undoes the two's
                // complement used when sending: 63936 becomes -1600, which is -15 degrees.
                if (position >= 61440)
                {
                    res = position - 65536;
                }
                else
                {
                    res = position;
                }

                return res * 30.0 / 3200.0;
            }

            /// <summary>
            /// Reverses the zoom mapping in SetPTZInternal: 8192 gives 9.5 and 16384 gives 18.
            /// </summary>
            private static double ZoomPositionToZoom(int position)
            {
                return position * 17.0 / 16384.0 + 1;
            }
        }        
    }
}
