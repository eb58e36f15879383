/*
 * Builds PelcoD command strings as lowercase hex text. GetMessage writes each one as "ff", the
 * address, two command bytes, two data bytes and a checksum. ptz_dir turns direction codes into
 * command-2 bits, and speed steps 1–15 become data bytes from a fixed table. Home, menu and
 * home-position builders return null, and the positioning methods return empty arrays.
 */
namespace TelreRex.PTZ
{
	internal class PelcoD : IPTZ
	{
		public int		Address { get; }
		public ProtocolType Type { get; } = ProtocolType.PelcoD;

		public PelcoD(int address)
		{
			Address = address;
		}

		static string GetMessage(byte address, byte command1, byte command2, byte data1, byte data2)
		{
			const string hextable = "0123456789abcdef";

			// The checksum is the sum of the five bytes after "ff", kept to eight bits by the byte
			// cast. Address 1, command2 0x07 and data2 5 sum to 13, giving "ff01000700050d".
			byte crc = (byte)(address + command1 + command2 + data1 + data2);

			return string.Format("ff{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}",
				hextable[address >> 4],
				hextable[address & 0x0F],
				hextable[command1 >> 4],
				hextable[command1 & 0x0F],
				hextable[command2 >> 4],
				hextable[command2 & 0x0F],
				hextable[data1 >> 4],
				hextable[data1 & 0x0F],
				hextable[data2 >> 4],
				hextable[data2 & 0x0F],
				hextable[crc >> 4],
				hextable[crc & 0x0F]);
		}

		static byte ptz_dir(int direction)
		{
			byte dir;

			switch (direction)
			{
				case 1:
					dir = 0x14;
					break;
				case 2:
					dir = 0x10;
					break;
				case 3:
					dir = 0x12;
					break;
				case 4:
					dir = 0x04;
					break;
				case 6:
					dir = 0x02;
					break;
				case 7:
					dir = 0x0C;
					break;
				case 8:
					dir = 0x08;
					break;
				case 9:
					dir = 0x0A;
					break;
				default:
					dir = 0;
					break;
			}

			return dir;
		}

		public string command_pantilt(int direction, int speed)
		{
			// Speed 0 sends the all-zero message whatever the direction, which
			// AnalogPtzSessionBase uses as its stop code.
			if (speed == 0)
			{
				return GetMessage((byte)Address, 0x0, 0x00, 0x00, 0x00);
			}

			// Steps 1–15 map to the table values used for both pan and tilt data bytes; any other
			// nonzero speed is used unchanged.
			switch (speed)
			{
				case 1:
					speed = 1;
					break;
				case 2:
					speed = 2;
					break;
				case 3:
					speed = 4;
					break;
				case 4:
					speed = 8;
					break;
				case 5:
					speed = 16;
					break;
				case 6:
					speed = 20;
					break;
				case 7:
					speed = 25;
					break;
				case 8:
					speed = 30;
					break;
				case 9:
					speed = 35;
					break;
				case 10:
					speed = 40;
					break;
				case 11:
					speed = 45;
					break;
				case 12:
					speed = 50;
					break;
				case 13:
					speed = 56;
					break;
				case 14:
					speed = 63;
					break;
				case 15:
					speed = 64;
					break;
			}

			return GetMessage((byte)Address, 0x0, ptz_dir(direction), (byte)speed, (byte)speed);
		}

		public string command_zoom(int direction, int speed)
		{
			// Speed 0 stops; otherwise direction 1 sets command-2 0x20, and every other direction
			// sets 0x40.
			if (speed == 0)
			{
				return GetMessage((byte)Address, 0x0, 0x00, 0x00, 0x00);
			}
			else if (direction == 1)
			{
				return GetMessage((byte)Address, 0x0, 0x20, 0x00, 0x00);
			}
			else
			{
				return GetMessage((byte)Address, 0x0, 0x40, 0x00, 0x00);
			}
		}

		public string command_focus(int direction, int speed)
		{
			// Direction 1 sets command-1 0x01 instead of a command-2 bit; every other direction
			// sets command-2 0x80.
			if (speed == 0)
			{
				return GetMessage((byte)Address, 0x0, 0x00, 0x00, 0x00);
			}
			else if (direction == 1)
			{
				return GetMessage((byte)Address, 0x01, 0x00, 0x00, 0x00);
			}
			else
			{
				return GetMessage((byte)Address, 0x0, 0x80, 0x00, 0x00);
			}
		}

		public string command_autopan(bool on)
		{
			if (on)
			{
				return GetMessage((byte)Address, 0x90, 0x00, 0x00, 0x00);
			}
			else
			{
				return GetMessage((byte)Address, 0x80, 0x00, 0x00, 0x00);
			}
		}

		/// <summary>
		/// Returns null, so AnalogPtzSessionBase sends nothing for its home code on this protocol.
		/// </summary>
		public string command_home()
		{
			return null;
		}

		public string command_preset(int preset_no, bool store)
		{
			// The preset number is cast to byte and placed in data2; store uses command-2 0x03 and
			// recall 0x07.
			if (store)
			{
				return GetMessage((byte)Address, 0x00, 0x03, 0x00, (byte)preset_no);
			}
			else
			{
				return GetMessage((byte)Address, 0x00, 0x07, 0x00, (byte)preset_no);
			}
		}

		public void get_preset_range(out int max, out int min)
		{
			max = 255;
			min = 1;
		}

		public bool parse_command_preset(string value, ref int address, ref int preset_no)
		{
			// Accepts only recall messages, with "000700" at characters 4–9; the address is read
			// from characters 2–3 and the preset from 10–11 as hex. A string shorter than ten
			// characters makes Substring throw before the try.
			if (!value.StartsWith("ff") || value.Substring(4, 6) != "000700")
			{
				return false;
			}

			try
			{
				address = int.Parse(value.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
				preset_no = int.Parse(value.Substring(10, 2), System.Globalization.NumberStyles.HexNumber);
			}
			catch
			{
				return false;
			}

			return true;
		}

		public string command_menu(PTZProtocolMenuCommands menu_cmd)
		{
			return null;
		}
		/// <summary>
		/// Getter-only and never assigned, so these flags are always false and Extractor is always
		/// null.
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

		/// <summary>
		/// Positioning is not offered here; each of these methods returns an empty array.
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
