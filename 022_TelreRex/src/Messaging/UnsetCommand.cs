using JetBrains.Annotations;
using System;

namespace TelreRex.Messaging
{
    /// <summary>
    /// pack[5] = "UNSET"
    /// Server will unset value and answer with this command with default value.
    /// 
    /// pack[1] = 131
    /// pack[2] = 2 + settingName.Length
    /// pack[3] = 2 + settingName.Length
    /// pack[6] = settingName
    /// </summary>
    internal class UnsetCommand : StringCommand
    {
        /// <summary>
        /// The payload is only the setting name. The server replies with the setting's default
        /// value.
        /// </summary>
        public UnsetCommand([NotNull] string settingName)
        {
            SettingName = settingName ?? throw new ArgumentNullException(nameof(settingName));
        }

        internal override StringCommands Command { get; } = StringCommands.UNSET;

        [NotNull]
        public string SettingName { get; }

        protected override string GetText(int protocolVersion) => SettingName;
    }
}
