/*
 * Builds commands for cameras addressed by a two-digit number, in two forms. The IPTZ string
 * commands are hex text: the address prefix from common_prefix, a body and a trailing "03", with
 * 4-bit values written by fourBitsToASCIIHex. The positioning requests (SetPTZ, GetPTZ, SetRON)
 * are raw ASCII frames between STX and ETX. Each is paired with a reply mask and the PTZHelper
 * timing constants. SetPTZ keeps the last pan, tilt and zoom to order its moves, and
 * ResponseAnalyzer collects pan and tilt across replies until both have been seen.
 */
using System;
using System.Text;

namespace TelreRex.PTZ
{
	internal class Panas850 : IPTZ
	{
		/// <summary>
		/// Last values passed to SetPTZ; all start at 0, so the first call compares against zero.
		/// Only the three-argument overload updates prevZoom.
		/// </summary>
		private double	prevPan;
		private double	prevTilt;
		private double	prevZoom;

		const	char	STX = (char)0x02;
		const	char	ETX = (char)0x03;
		const	char	ACK = (char)0x06;

		public int		Address { get; }
		public ProtocolType Type { get; } = ProtocolType.Panasonic_850;

		public string command_pantilt(int direction, int speed)
		{
			string cmd;

			// stop pan-tilt
			if (speed <= 0)
			{
				// Any speed of zero or below gives this fixed stop body and ignores direction.
				cmd = "39303238313030";
			}
			else
			{
				cmd = "39";
				cmd += "303238" + ptz_dir(direction);
				// The direction code from ptz_dir, then the speed written twice as one hex digit;
				// only the low four bits are kept, so speed 17 is sent as 1.
				cmd += fourBitsToASCIIHex(speed) + fourBitsToASCIIHex(speed);
			}

			cmd += "03";   // ETX
			return common_prefix(Address) + cmd;
		}

		public string command_zoom(int direction, int speed)
		{
			int val = 0;

			// Speed 0 sets 8 alone; otherwise speed minus one keeps its low two bits, and
			// direction 0 adds 4. Example: speed 3, direction 0 gives 2 | 4 = 6, written "36";
			// speed 5 wraps to 0.
			if (speed == 0)
			{
				val = 8;
			}
			else
			{
				speed--;
				speed &= 3;
				val |= speed;
			}

			if (direction == 0)
			{
				val |= 4;
			}

			return common_prefix(Address) + "393032" + fourBitsToASCIIHex(val) + "30303003";
		}

		public string command_focus(int direction, int speed)
		{
			int val = 0;

			// Same speed and direction packing as command_zoom, placed in a different fixed body.
			if (speed == 0)
			{
				val = 8;
			}
			else
			{
				speed--;
				speed &= 3;
				val |= speed;
			}

			if (direction == 0)
			{
				val |= 4;
			}

			return common_prefix(Address) + "393033343030" + fourBitsToASCIIHex(val) + "03";
		}

		public string command_home()
		{
			return common_prefix(Address) + "3930333030353803";
		}

		public string command_autopan(bool on)
		{
			if (on)
			{
				return common_prefix(Address) + "3230323133303003";
			}

			return common_prefix(Address) + "3230323133303103";
		}

		public string command_preset(int preset_no, bool store)
		{
			// Input presets are 1-based and the wire value 0-based, clamped to 0..0x3F, so presets
			// 0 and 1 both send 0 and anything above 64 sends 0x3F.
			preset_no -= 1;

			if (preset_no < 0)
			{
				preset_no = 0;
			}
			else if (preset_no > 0x3F)
			{
				preset_no = 0x3F;
			}

			if (store)
			{
				// memory
				preset_no += 100;
			}

			// Storing adds 100 before the value is split into two nibbles. Storing preset 5 gives
			// 4 + 100 = 104 = 0x68, sent as "36" then "38"; recalling preset 1 sends "3030".
			return common_prefix(Address) + "3930333030" + fourBitsToASCIIHex(preset_no >> 4) + fourBitsToASCIIHex(preset_no) + "03";
		}

		public void get_preset_range(out int max, out int min)
		{
			max = 99;
			min = 1;
		}

		/// <summary>
		/// Reverses command_preset. The text before the marker must parse as an address, the next
		/// four characters are read as two nibbles, and one is added back. Fewer than four
		/// characters after the marker make Substring throw, which PTZHelper.parse_command_preset2
		/// catches.
		/// </summary>
		public bool parse_command_preset(string value, ref int address, ref int preset_no)
		{
			int pos = value.IndexOf("3930333030");

			if (pos < 0) return false;

			address = parse_common_prefix(value.Substring(0, pos));

			if (address < 0) return false;

			value = value.Substring(pos + "3930333030".Length, 4);

			try
			{
				int highNibble = ASCIIHex2fourBits(value.Substring(0, 2));
				int lowNibble = ASCIIHex2fourBits(value.Substring(2, 2));
				preset_no = (highNibble << 4) | lowNibble;
				++preset_no;
			}
			catch
			{
				return false;
			}

			return true;
		}

		public string command_menu(PTZProtocolMenuCommands cmd)
		{
			// Each menu action becomes a two-character code inside a fixed body; unlisted actions
			// return null.
			string val = string.Empty;

			switch (cmd)
			{
				case PTZProtocolMenuCommands.DOWN:
					val = "34";
					break;
				case PTZProtocolMenuCommands.LEFT:
					val = "35";
					break;
				case PTZProtocolMenuCommands.OFF:
					val = "31";
					break;
				case PTZProtocolMenuCommands.ON:
					val = "30";
					break;
				case PTZProtocolMenuCommands.RET:
					val = "42";
					break;
				case PTZProtocolMenuCommands.RIGHT:
					val = "33";
					break;
				case PTZProtocolMenuCommands.SET:
					val = "41";
					break;
				case PTZProtocolMenuCommands.SUBMENU2:
					val = "43";
					break;
				case PTZProtocolMenuCommands.UP:
					val = "32";
					break;
				default:
					return null;
			}

			return common_prefix(Address) + "303032313934" + val + "03";
		}
		/// <summary>
		/// Getter-only and never assigned, so this flag and IsHomePrepositionSupported are always
		/// false.
		/// </summary>
		public bool SendStopIfMenuCommandIsProcessed { get; }

		public bool IsHomePrepositionSupported { get; }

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
		/// Each decimal digit d becomes "3d", so 7 gives "3037" and 42 gives "3432"; addresses are
		/// expected to be 0–99.
		/// </summary>
		static string AddrToHex(int val)
		{
			string addr;

			if (val < 10)
			{
				addr = "303" + val.ToString();
			}
			else
			{
				addr = '3' + (val / 10).ToString() + "3" + (val % 10);
			}

			return addr;
		}

		static string common_prefix(int address)
		{
			return "024144" + AddrToHex(address) + "3b4743373a";
		}

		static int parse_common_prefix(string value)
		{
			// Removing the fixed prefix and suffix leaves the AddrToHex form, whose digits are at
			// positions 1 and 3: "3432" gives 4 * 10 + 2 = 42. Any parse or index failure returns
			// -1.
			value = value.Replace("024144", "").Replace("3b4743373a", "");

			try
			{
				int first  = int.Parse(value[1].ToString());
				int second = int.Parse(value[3].ToString());
				return first * 10 + second;
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// Writes one nibble as two characters: 0–9 become "30"–"39" and 10–15 become "41"–"46", so
		/// 12 gives "43".
		/// </summary>
		static string fourBitsToASCIIHex(int val)
		{
			val &= 0x0F;
			string fourBits;

			if (val < 10)
			{
				fourBits = "3" + val.ToString();
			}
			else
			{
				fourBits = "4" + (val - 9).ToString();
			}

			return fourBits;
		}

		/// <summary>
		/// Inverse of fourBitsToASCIIHex: the second character is the digit, and a leading '4' adds
		/// 9, so "43" gives 12. A non-digit makes int.Parse throw.
		/// </summary>
		static int ASCIIHex2fourBits(string str)
		{
			int result = int.Parse(str[1].ToString());

			if (str[0] == '4')
			{
				result += 9;
			}

			return result;
		}

		/// <summary>
		/// Directions 1–4 and 6–9 map to fixed two-character codes; any other value, 5 included,
		/// gets "31".
		/// </summary>
		static string ptz_dir(int direction)
		{
			string val;

			switch (direction)
			{
				case 1:
					val = "46";
					break;
				case 2:
					val = "45";
					break;
				case 3:
					val = "44";
					break;
				case 4:
					val = "38";
					break;
				case 6:
					val = "43";
					break;
				case 7:
					val = "39";
					break;
				case 8:
					val = "41";
					break;
				case 9:
					val = "42";
					break;
				default:
					val = "31";
					break;
			}

			return val;
		}

		public bool IsCurrentPositionSupported { get; } = true;

		/// <summary>
		/// One analyzer per instance, so values from earlier replies are kept between calls.
		/// </summary>
		public ICoordExtractor Extractor { get; } = new ResponseAnalyzer();

		public Panas850(int address)
		{
			Address = address;
		}

		/// <summary>
		/// Tilt is requested before pan.
		/// </summary>
		public Command[] GetPTZ()
		{
			Command[] cmds = new Command[2];
			byte[]  msg = GetTilt(Address);
			cmds[0] = new Command(msg, getTiltMask, PTZHelper.waitingAfterCommandTime, PTZHelper.sendCoutCommand, PTZHelper.repeatCountSuccessDefault);
			msg = GetPan(Address);
			cmds[1] = new Command(msg, getPanMask, PTZHelper.waitingAfterCommandTime, PTZHelper.sendCoutCommand, PTZHelper.repeatCountSuccessDefault);

			return cmds;
		}

		public Command[] SetPTZ(double pan, double tilt, double zoom)
		{
			Command[] cmds = new Command[4];

			// move PT and Zoom
			Command setTiltCommand = new(SetTilt(Address, tilt), setTiltMask, PTZHelper.waitingAfterCommandTime, PTZHelper.sendCoutCommand, PTZHelper.repeatCountSuccessDefault);
			Command setPanCommand = new(SetPan(Address, pan), setPanMask, PTZHelper.waitingAfterCommandTime, PTZHelper.sendCoutCommand, PTZHelper.repeatCountSuccessDefault);
			Command setZoomCommand = new(SetZoom(Address, zoom), setZoomMask, PTZHelper.waitingAfterCommandTime, PTZHelper.sendCoutCommand, PTZHelper.repeatCountSuccessDefault);

			// The axis with the larger change moves first, and tilt goes first on a tie. Previous
			// pan 10, tilt 20 and new pan 50, tilt 25 give differences 40 and 5, so pan goes
			// first.
			double absPan = Math.Abs(prevPan - pan);
			double absTilt = Math.Abs(prevTilt - tilt);

			// When zoom increases, pan and tilt are sent before zoom; when it decreases or stays
			// equal, zoom goes first.
			if (zoom > prevZoom)
			{
				// zoom in
				if (absPan > absTilt)
				{
					cmds[0] = setPanCommand;
					cmds[1] = setTiltCommand;
				}
				else
				{
					cmds[0] = setTiltCommand;
					cmds[1] = setPanCommand;
				}
				cmds[2] = setZoomCommand;
			}
			else
			{
				// zoom out 
				cmds[0] = setZoomCommand;
				if (absPan > absTilt)
				{
					cmds[1] = setPanCommand;
					cmds[2] = setTiltCommand;
				}
				else
				{
					cmds[1] = setTiltCommand;
					cmds[2] = setPanCommand;
				}
			}
			// Every sequence ends with the frame from AFOneShot, which is built without a mask.
			cmds[3] = new Command(AFOneShot(Address), PTZHelper.waitingAfterCommandTime, PTZHelper.repeatCountSuccessDefault);

			// Stored only after the commands are built, so the next call orders its moves against
			// this target.
			prevPan = pan;
			prevTilt = tilt;
			prevZoom = zoom;

			return cmds;
		}

		public Command[] SetPTZ(double pan, double tilt)
		{
			Command[] cmds = new Command[3];

			// move PT
			Command setTiltCommand = new(SetTilt(Address, tilt), setTiltMask, PTZHelper.waitingAfterCommandTime, PTZHelper.sendCoutCommand, PTZHelper.repeatCountSuccessDefault);
			Command setPanCommand = new(SetPan(Address, pan), setPanMask, PTZHelper.waitingAfterCommandTime, PTZHelper.sendCoutCommand, PTZHelper.repeatCountSuccessDefault);
			double absPan = Math.Abs(prevPan - pan);
			double absTilt = Math.Abs(prevTilt - tilt);

			if (absPan > absTilt)
			{
				cmds[0] = setPanCommand;
				cmds[1] = setTiltCommand;
			}
			else
			{
				cmds[0] = setTiltCommand;
				cmds[1] = setPanCommand;
			}

			cmds[2] = new Command(AFOneShot(Address), PTZHelper.waitingAfterCommandTime, PTZHelper.repeatCountSuccessDefault);

			prevPan = pan;
			prevTilt = tilt;

			return cmds;
		}

		public Command[] SetRON(int ron)
		{
			Command[] cmd =
			{
				new(SetRON(Address, ron), PTZHelper.waitingAfterCommandTime, PTZHelper.repeatCountSuccessDefault),
			};

			return cmd;
		}

		private static readonly byte[]	ackMask = { (byte)ACK };
		/// <summary>
		/// Masks are built once from ACK, the STX/ETX framing and literal text that includes '*'
		/// characters.
		/// </summary>
		private static readonly byte[]	setTiltMask = System.Text.Encoding.ASCII.GetBytes(ACK.ToString() + STX + "AD**;GC7:202E4C1" + ETX + STX + "AD**;GC7:2029**8" + ETX + STX + "AD**;GC7:2029**1" + ETX);
		private static readonly byte[]	setPanMask  = System.Text.Encoding.ASCII.GetBytes(ACK.ToString() + STX + "AD**;GC7:202E4C0" + ETX + STX + "AD**;GC7:2029**8" + ETX + STX + "AD**;GC7:2029**1" + ETX);
		private static readonly byte[]	setZoomMask = System.Text.Encoding.ASCII.GetBytes(ACK.ToString() + STX + "AD**;GC7:202E4B0" + ETX + STX + "AD**;GC7:2029**8" + ETX + STX + "AD**;GC7:2029**1" + ETX);
		private static readonly byte[]	getTiltMask = Encoding.ASCII.GetBytes(ACK.ToString() + STX + "AD**;GC7:2023C**" + ETX + STX + "AD**;GC7:2023D**" + ETX);
		private static readonly byte[]	getPanMask  = Encoding.ASCII.GetBytes(ACK.ToString() + STX + "AD**;GC7:2023A**" + ETX + STX + "AD**;GC7:2023B**" + ETX);
		private static readonly byte[]	ronMask 	= Encoding.ASCII.GetBytes(ACK.ToString() + STX + "AD**;GC7:202E4BA" + ETX + STX + "AD**;GC7:2029**8" + ETX + STX + "AD**;GC7:2029**1" + ETX);

		private byte[] SetPan(int address, double pan)
		{
			string cmd = Get_SetCrdCmd(address, pan, 'C', '0');
			return System.Text.Encoding.ASCII.GetBytes(cmd);
		}

		private byte[] SetTilt(int address, double tilt)
		{
			string cmd = Get_SetCrdCmd(address, tilt, 'C', '1');
			return System.Text.Encoding.ASCII.GetBytes(cmd);
		}

		private byte[] SetZoom(int address, double zoom)
		{
			string cmd = Get_SetCrdCmd(address, zoom, 'B', '0');
			return System.Text.Encoding.ASCII.GetBytes(cmd);
		}

		private byte[] GetPan(int address)
		{
			string cmd = Get_GetCmdCrd(address, '0', '3', 'A', '3', 'B');
			return Encoding.ASCII.GetBytes(cmd);
		}

		private byte[] GetTilt(int address)
		{
			string cmd = Get_GetCmdCrd(address, '0', '3', 'C', '3', 'D');
			return Encoding.ASCII.GetBytes(cmd);
		}

		private byte[] GetZoom(int address)
		{
			string cmd = Get_GetCmdCrd(address, '1', '4', '9', '4', 'A');
			return Encoding.ASCII.GetBytes(cmd);
		}

		private string Get_SetCrdCmd(int address, double val, char firstChar, char secondChar)
		{
			// Fills the template in place. Indexes 3–4 take the address digits and 15–16 the axis
			// characters. The value times ten, truncated, gives the digits at 22, 23, 30 and 31:
			// 123.4 becomes 1234, written '1','2' and '3','4'. Each slot stays one digit only for
			// addresses 0–99 and values below 1000.
			StringBuilder cmd = new("\x02" + "AD**;GCN:20214**:2022**8:2022**1\x03");

			cmd[3] = (char)('0' + (address / 10));
			cmd[4] = (char)('0' + ( address % 10));

			cmd[15] = firstChar;
			cmd[16] = secondChar;

			int intVal = (int)(val * 10);

			cmd[22] = (char)('0' + intVal / 1000);
			cmd[23] = (char)('0' + (intVal % 1000) / 100);

			cmd[30] = (char)('0' + (intVal % 100) / 10);
			cmd[31] = (char)('0' + (intVal % 10));

			return cmd.ToString();
		}

		private string Get_GetCmdCrd(int address, char char1, char char2, char char3, char char4, char char5)
		{
			// The '*' placeholders at 0 and 25 become STX and ETX, 3–4 take the address digits,
			// and 13–15 and 22–23 take the caller's five characters.
			System.Text.StringBuilder cmd = new("*AD**;GCF:202***0:2020**0*");

			cmd[0] = STX;
			cmd[3] = (char)('0' + (address / 10));
			cmd[4] = (char)('0' + (address % 10));

			cmd[13] = char1;
			cmd[14] = char2;
			cmd[15] = char3;

			cmd[22] = char4;
			cmd[23] = char5;

			cmd[25] = ETX;
			return cmd.ToString();
		}

		static private byte[] AFOneShot(int address)
		{
			System.Text.StringBuilder cmd = new("*AD**;GC7:9030057*");

			cmd[0] = STX;
			cmd[3] = (char)('0' + (address / 10));
			cmd[4] = (char)('0' + (address % 10));

			cmd[17] = ETX;

			return Encoding.ASCII.GetBytes(cmd.ToString());
		}

		static byte[] SetRON(int address, int ron)
		{
			// Values outside 0–7 are sent as 0; the value is a single digit at index 10, just
			// before ETX.
			if (ron < 0 || ron > 7)
			{
				ron = 0;
			}

			StringBuilder cmd = new("*AD**;RON:**");

			cmd[0] = STX;
			cmd[3] = (char)('0' + (address / 10));
			cmd[4] = (char)('0' + (address % 10));

			cmd[10] = (char)('0' + ron);
			cmd[11] = ETX;

			return Encoding.ASCII.GetBytes(cmd.ToString());
		}

		public class ResponseAnalyzer : ICoordExtractor
		{
			/// <summary>
			/// Kept across calls so pan and tilt can arrive in separate replies.
			/// </summary>
			private double pan = 0;
			private double tilt = 0;
			private bool hasPanRecieved = false;
			private bool hasTiltRecieved = false;

			public bool GetCoords(byte[] data, out double pan, out double tilt)
			{
				string message = Encoding.ASCII.GetString(data);

				if(ExtractValue(message, "GC7:2023A", "GC7:2023B", ref this.pan))
				{
					hasPanRecieved = true;
				}

				pan = this.pan;
				tilt = this.tilt;

				if(ExtractValue(message, "GC7:2023C", "GC7:2023D", ref this.tilt))
				{
					hasTiltRecieved = true;
				};
				tilt = this.tilt;

				// The flags are never cleared, so once both axes have been seen, every later call
				// returns true with the latest values.
				return hasPanRecieved && hasTiltRecieved;
			}

			static bool ExtractValue(string msg, string highDigitsKey, string lowDigitsKey, ref double value)
			{
				try
				{
					int highDigitsAt = msg.IndexOf(highDigitsKey);
					if (highDigitsAt >= 0)
					{
						int lowDigitsAt = msg.IndexOf(lowDigitsKey);
						if (lowDigitsAt >= 0)
						{
							char hundreds = msg[highDigitsAt + highDigitsKey.Length];
							char tens = msg[highDigitsAt + highDigitsKey.Length + 1];

							char units = msg[lowDigitsAt + lowDigitsKey.Length];
							char tenths = msg[lowDigitsAt + lowDigitsKey.Length + 1];

							// A '*' (0x2A) in any digit slot means no number, and the stored value
							// is left unchanged.
							if (hundreds == 0x2A || tens == 0x2A || units == 0x2A || tenths == 0x2A)
							{
								return false;
							}

							// The two digits after each key give hundreds and tens, then units and
							// tenths, mirroring Get_SetCrdCmd: "2023A12" with "2023B34" gives
							// 123.4. Index errors from short messages are caught and return false.
							value = Convert.ToDouble(hundreds - (byte)'0') * 100 + Convert.ToDouble(tens - (byte)'0') * 10 + Convert.ToDouble(units - (byte)'0') + Convert.ToDouble(tenths - (byte)'0') / 10;
							return true;
						}
					}
				}
				catch { }

				return false;
			}
		}

	}
}
