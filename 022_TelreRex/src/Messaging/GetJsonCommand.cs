/*
 * Sends a GETJSON string command whose text is just the setting name. A null name throws in the
 * constructor, while an empty name passes through unchanged.
 */
using JetBrains.Annotations;
using System;

namespace TelreRex.Messaging
{
    internal class GetJsonCommand : StringCommand
    {
        public GetJsonCommand([NotNull] string settingName)
        {
            SettingName = settingName ?? throw new ArgumentNullException(nameof(settingName));
        }

        internal override StringCommands Command { get; } = StringCommands.GETJSON;

        public string SettingName { get; }

        protected override string GetText(int protocolVersion) => SettingName;
    }
}
