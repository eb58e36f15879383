/*
 * Public view of a macro header; ID and Name are copied from it once at construction, and the
 * debugger shows Name.
 */
using System.Diagnostics;

namespace TelreRex
{
    [DebuggerDisplay("{"+nameof(Name)+"}")]
    public class TelreRexAutomationMacros
    {
        internal AutomationMacrosHeader MacrosHeader { get; }

        public int ID { get; }

        public string Name { get; }

        internal TelreRexAutomationMacros(AutomationMacrosHeader macrosHeader)
        {
            MacrosHeader = macrosHeader;
            ID = macrosHeader.ID;
            Name = macrosHeader.Name;
        }
    }
}
