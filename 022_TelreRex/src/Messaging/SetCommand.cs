using JetBrains.Annotations;
using System;

namespace TelreRex.Messaging
{
    /// <summary>
    /// pack[5] = "SET"
    /// Server will set setting value and answers with the same command with new value.
    /// 
    /// pack[1] = 131
    /// pack[2] = 12 (settingValue.Length + 3)
    /// pack[3] = (settingName + settingValue).Length + 3
    /// pack[6] = settingValue
    /// </summary>
    internal class SetCommand : StringCommand
    {
        public SetCommand([NotNull] string settingName, [NotNull] string settingValue)
        {
            SettingName = settingName ?? throw new ArgumentNullException(nameof(settingName));
            SettingValue = settingValue ?? throw new ArgumentNullException(nameof(settingValue));
        }

        internal override StringCommands Command { get; } = StringCommands.SET;

        [NotNull]
        public string SettingName { get; }
        [NotNull]
        public string SettingValue { get; }

        /// <summary>
        /// Joins name and value with "=" and no escaping, so a name that contains "=" changes how
        /// the server splits them.
        /// </summary>
        protected override string GetText(int protocolVersion) => SettingName + "=" + SettingValue;
    }
}
