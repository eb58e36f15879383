using JetBrains.Annotations;
using System;

namespace TelreRex.Messaging
{
    /// <summary>
    /// pack[5] = "GET"
    /// When server receives the command text string it tries to find setting by name (if specified) in configuration file and answers with the same command which can look like as:
    /// 
    /// pack[1] = 131
    /// pack[2] = 13
    /// pack[3] = 13
    /// pack[6] = settingName = value1\rsettingName2 = value2
    /// </summary>
    internal class GetCommand : StringCommand
    {
        /// <summary>
        /// The name is sent as it is. The shared Time and AllSettings instances ask for "time" and
        /// "all".
        /// </summary>
        public GetCommand([NotNull] string settingName)
        {
            SettingName = settingName ?? throw new ArgumentNullException(nameof(settingName));
        }

        internal override StringCommands Command { get; } = StringCommands.GET;

        public string SettingName { get; }

        public static GetCommand Time { get; } = new GetCommand("time");

        public static GetCommand AllSettings { get; } = new GetCommand("all");

        protected override string GetText(int protocolVersion) => SettingName;
    }
}
