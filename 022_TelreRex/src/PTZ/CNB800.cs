/*
 * Builds Pelco-C style text commands for one camera at a fixed Address. Every command goes through
 * GetMessage, which packs the address, a command byte and two data bytes. Each byte is written as
 * the character codes of its hex digits, and a checksum over those codes is appended. Pan/tilt,
 * zoom, focus and menu keys share command byte 0x75 and differ only in the first data byte;
 * presets use 0xC7 to store and 0xC8 to recall. parse_command_preset undoes this encoding for
 * recall messages. Home, autopan and home-position calls return null, and the absolute positioning
 * calls return empty arrays.
 */
using System;

namespace TelreRex.PTZ
{
    /*
     * CNB-800 - разновидность протокола Pelco-C
     */
    class CNB800 : IPTZ
    {
        public int Address { get; }

        public ProtocolType Type { get; } = ProtocolType.CNB800;

        public CNB800(int address)
        {
            Address = address;
        }

        /*
         * Для удобства работы с шестнадцатеричным представлением
         * В целях сокращения зависимостей перешел с функций байтпорядковых преобразований
         * на символьные. 
         * Это не самый оптимальный вариант, но для данной задачи на его использование
         * приходится тратить минимум процессокского времени.
         */
        private static string Dec2HexStr(byte data)
        {
            // Each nibble becomes its uppercase hex digit character, written as the two hex digits
            // of that character's code: nibbles 0-9 give 30-39 and 10-15 give 41-46. For 0x5B, hi
            // 5 gives "35" and lo 11 gives "42", so the result is "3542".
            int hi = data >> 4, lo = data & 0x0F;
            string hex;
            if (hi < 0x0A) hex = $"3{hi}";
            else hex = $"4{hi - 9}";
            if (lo < 0x0A) hex += $"3{lo}";
            else hex += $"4{lo - 9}";
            return hex;
        }

        /// <summary>
        /// Returns, as a number, the sum of the two character codes that Dec2HexStr writes for the
        /// byte, so the checksum covers exactly the transmitted characters; for 0x5B it is 0x35 +
        /// 0x42 = 0x77.
        /// </summary>
        private static int Dec2HexSum(byte data)
        {
            int hi = data >> 4, lo = data & 0x0F;

            if (hi > 9) hi += 0x37;
            else hi += 0x30;

            if (lo > 9) lo += 0x37;
            else lo += 0x30;

            return hi + lo;
        }

        /* Функция, вычисляющая символьного представления посылок,
         * по аналогии с синтаксисом Pelco-C. */
        private static string GetMessage(byte address, byte command, byte data1, byte data2)
        {
            // The checksum starts at 0x2A for the leading "2a", adds the codes of all eight hex
            // characters, and keeps the low 8 bits. For address 1, command 0x75 and data 0x09,
            // 0x00 the sums are 0x61 + 0x6C + 0x69 + 0x60 = 406, plus 42 gives 448, kept as 0xC0.
            // The resulting 22-character message is "2a30313735303930304330".
            byte checksum = (byte)(0x2A + Dec2HexSum(address) + Dec2HexSum(command) +
            Dec2HexSum(data1) + Dec2HexSum(data2));
            return $"2a{Dec2HexStr(address)}{Dec2HexStr(command)}{Dec2HexStr(data1)}{Dec2HexStr(data2)}{Dec2HexStr(checksum)}";
        }

        /* Функция, вычисляющая биты для правильного направления */
        private static byte ptz_dir(int direction)
        {
            // Direction codes 1, 3, 7 and 9, and any unlisted value, yield 0, which
            // command_pantilt turns into the 0x09 data byte.
            switch (direction)
            {
                case 1: return 0x00;
                case 2: return 0x3F;
                case 3: return 0x00;
                case 4: return 0x3D;
                case 6: return 0x3C;
                case 7: return 0x00;
                case 8: return 0x3E;
                case 9: return 0x00;
                default:
                    return 0x00;
            }
        }

        public string command_pantilt(int direction, int speed)
        {
            uint _dir = 0;
            // A zero or negative speed skips the lookup, so _dir stays 0 and the 0x09 data byte
            // goes out, the same byte that zoom and focus send for speed 0 and command_menu sends
            // for STOP. Apart from that, the speed value has no effect.
            if (speed > 0)
                _dir = ptz_dir(direction);
            if (_dir == 0)
                return GetMessage((byte)Address, 0x75, 0x09, 0x00);
            return GetMessage((byte)Address, 0x75, (byte)_dir, 0x00);
        }

        public string command_zoom(int direction, int speed)
        {
            if (speed == 0)
                return GetMessage((byte)Address, 0x75, 0x09, 0x00);
            speed *= 10; // let speed 10..70
            // Direction 1 selects data byte 0x02 and every other value selects 0x04.
            if (direction == 1)
                return GetMessage((byte)Address, 0x75, 0x02, 0x00);
            return GetMessage((byte)Address, 0x75, 0x04, 0x00);
        }

        public string command_focus(int direction, int speed)
        {
            if (speed == 0)
                return GetMessage((byte)Address, 0x75, 0x09, 0x00);
            // As with zoom, direction 1 selects 0x05 and any other value selects 0x06.
            if (direction == 1)
                return GetMessage((byte)Address, 0x75, 0x05, 0x00);
            return GetMessage((byte)Address, 0x75, 0x06, 0x00);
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
            // preset_no is cast to byte, so values above 255 wrap around, while get_preset_range
            // reports only 1 to 99.
            if (store)
                return GetMessage((byte)Address, 0xC7, (byte)preset_no, 0x00);
            return GetMessage((byte)Address, 0xC8, (byte)preset_no, 0x00);
        }

        public void get_preset_range(out int max, out int min)
        {
            max = 99; min = 1;
        }

        public bool parse_command_preset(string value, ref int address, ref int preset_no)
        {
            // Only recall messages pass this check, because characters 6-9 hold command 0xC8
            // encoded as "4338"; store messages with 0xC7 are rejected. address is written before
            // the preset characters are parsed, so it can already be changed when a later parse
            // returns false.
            if (!value.StartsWith("2a") || value.Substring(6, 4) != "4338")
                return false;
            try
            {
                int highNibble = int.Parse(value.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                int lowNibble = int.Parse(value.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

                // Each parsed pair is a character code: codes above 0x39 are letters and lose
                // 0x37, digits lose 0x30, leaving the nibble. For address 1, the pairs "30" and
                // "31" give 0 and 1, so address = 0 * 16 + 1.
                if (highNibble > 0x39) highNibble -= 0x37; else highNibble -= 0x30;
                if (lowNibble > 0x39) lowNibble -= 0x37; else lowNibble -= 0x30;

                address = highNibble * 16 + lowNibble;

                highNibble = int.Parse(value.Substring(10, 2), System.Globalization.NumberStyles.HexNumber);
                lowNibble = int.Parse(value.Substring(12, 2), System.Globalization.NumberStyles.HexNumber);

                if (highNibble > 0x39) highNibble -= 0x37; else highNibble -= 0x30;
                if (lowNibble > 0x39) lowNibble -= 0x37; else lowNibble -= 0x30;

                preset_no = highNibble * 16 + lowNibble;
            }
            catch
            {
                return false;
            }
            return true;
        }

        public string command_menu(PTZProtocolMenuCommands cmd)
        {
            byte _cmd;

            switch (cmd)
            {
                case PTZProtocolMenuCommands.UP: _cmd = 0x02; break;
                case PTZProtocolMenuCommands.RIGHT: _cmd = 0x05; break;
                case PTZProtocolMenuCommands.DOWN: _cmd = 0x04; break;
                case PTZProtocolMenuCommands.LEFT: _cmd = 0x06; break;
                case PTZProtocolMenuCommands.STOP: _cmd = 0x09; break;
                case PTZProtocolMenuCommands.ON_OFF: _cmd = 0x11; break;
                // Menu keys without a mapping return null, and no message is built.
                default: return null;
            }
            return GetMessage((byte)Address, 0x75, _cmd, 0x00);
        }


        public bool SendStopIfMenuCommandIsProcessed => true;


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
