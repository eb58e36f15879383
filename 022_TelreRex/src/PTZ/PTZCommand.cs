/*
 * Immutable value for one PTZ request: the command kind, the protocol string to send, and the
 * direction and speed it was built from. Equality compares kind, direction and speed; the hash
 * uses only the string.
 */
namespace TelreRex.PTZ
{
	internal class PTZCommand
	{
						public PTZCommand(PTZCommands cmd, string cmdString, int direction = 0, int speed = 0) {
			this.Command = cmd;
			Speed = speed;

			_cmdString = cmdString;

			Direction = direction;
		}
		public int			Direction { get; }
		public int			Speed { get; }
		public PTZCommands	Command	{ get; }
		public bool			IsEmpty => string.IsNullOrEmpty(_cmdString);

		public string ToDebugString()
		{
			return $"cmd = {this.Command}, cmdString = {_cmdString}, direction = {Direction}, speed = {Speed}";
		}

		public override string ToString()
		{
			return _cmdString;
		}

		public bool Equals(PTZCommand ptzCmd, bool ignoreSpeed)
		{
			if (ptzCmd == null)
			{
				return false;
			}

			if (Command != ptzCmd.Command)
			{
				return false;
			}

			if (Direction != ptzCmd.Direction)
			{
				return false;
			}

			// With ignoreSpeed, speeds match when both are zero or both are nonzero: 3 and 7
			// match, 0 and 5 do not.
			if (ignoreSpeed)
			{
				return Speed == 0 && ptzCmd.Speed == 0 || Speed != 0 && ptzCmd.Speed != 0;
			}
			return Speed == ptzCmd.Speed;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as PTZCommand, false);
		}

		public override int GetHashCode()
		{
			return _cmdString?.GetHashCode() ?? 0;
		}

		private readonly string _cmdString;
	}
}
