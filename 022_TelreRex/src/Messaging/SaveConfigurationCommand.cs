using JetBrains.Annotations;
using System;

namespace TelreRex.Messaging
{
    /// <summary>
    /// pack[5] = "SAVECONFIGURATION"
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
    internal class SaveConfigurationCommand : StringCommand
    {
        /// <summary>
        /// The identifier is the whole payload. The server's reply carries a 0 or 1 flag for
        /// success.
        /// </summary>
        public SaveConfigurationCommand([NotNull] string identifier)
        {
            Identifier = identifier ?? throw new System.ArgumentNullException(nameof(identifier));
        }

        internal override StringCommands Command { get; } = StringCommands.SAVECONFIGURATION;

        [NotNull]
        public string Identifier { get; }

        protected override string GetText(int protocolVersion) => Identifier;
    }
}
