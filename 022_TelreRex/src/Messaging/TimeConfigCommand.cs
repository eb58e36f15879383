/*
 * Sends a TIMECFG string command carrying the login, the password and a number TimeConverter
 * derives from the given time, each in double quotes.
 */
using JetBrains.Annotations;
using TelreRex.Utils;
using System;

namespace TelreRex.Messaging
{
    /// <summary>
    /// Device time configuration command
    /// </summary>
    internal sealed class TimeConfigCommand : StringCommand
    {
        public TimeConfigCommand([NotNull] string login, [NotNull] string password, DateTime time)
        {
            Login = login ?? throw new ArgumentNullException(nameof(login));
            Password = password ?? throw new ArgumentNullException(nameof(password));
            Time = time;
        }

        internal override StringCommands Command { get; } = StringCommands.TIMECFG;

        public string Login { get; }
        public string Password { get; }
        public DateTime Time { get; }

        protected override string GetText(int protocolVersion)
        {
            // Only the integer from TimeConverter, not a formatted date, goes into the third
            // quoted field.
            int timezone = TimeConverter.TimeToTimeIndex(Time);

            return $"\"{Login}\" \"{Password}\" \"{timezone}\"";
        }
    }
}
