using JetBrains.Annotations;
using System;

namespace TelreRex.Messaging
{
    /// <summary>
    /// pack[5] = "READCONFIGURATION"
    /// 
    /// pack[1] = 131
    /// pack[2] = 4
    /// pack[3] = 4
    /// pack[6] = Identifier
    /// 
    /// TelreRex Verify:
    /// 
    /// pack[1] = 131
    /// pack[2] = 4
    /// pack[3] = 4
    /// pack[4] = 0 - false, 1 - true
    /// </summary>
    internal class ReadConfigurationCommand : StringCommand
    {
        /// <summary>
        /// The identifier is the whole payload, as with SaveConfigurationCommand.
        /// </summary>
        public ReadConfigurationCommand([NotNull] string identifier)
        {
            Identifier = identifier ?? throw new System.ArgumentNullException(nameof(identifier));
        }

        internal override StringCommands Command { get; } = StringCommands.READCONFIGURATION;

        [NotNull]
        public string Identifier { get; }

        protected override string GetText(int protocolVersion) => Identifier;
    }
}
