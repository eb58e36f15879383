/*
 * TIMECFG body that carries login, password and a time, all three quoted.
 */
using System;
using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex
{
	public sealed class TimeConfigCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.TIMECFG;
		public string Login { get; }
		public string Password { get; }
		public DateTime Time { get; }

		public TimeConfigCommand([NotNull] string login, [NotNull] string password, DateTime time)
		{
			Login = login ?? throw new ArgumentNullException(nameof(login));
			Password = password ?? throw new ArgumentNullException(nameof(password));
			Time = time;
		}

		protected override string GetText()
		{
			// The time is sent as TimeConverter's int index in quotes, so login a and password b
			// give "a" "b" "<index>".
			int timeIndex = TimeConverter.TimeToTimeIndex(Time);
			return $"\"{Login}\" \"{Password}\" \"{timeIndex}\"";
		}
	}
}
