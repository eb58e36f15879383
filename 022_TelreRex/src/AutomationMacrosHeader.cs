/*
 * Carries a macro's ID and name and orders headers by ID alone.
 */
namespace TelreRex
{
    readonly struct AutomationMacrosHeader : System.IComparable<AutomationMacrosHeader>
    {
        public readonly int ID;
        public readonly string Name;

        public AutomationMacrosHeader(int id, string name)
        {
            ID = id;
            Name = name;
        }

        /// <summary>
        /// Name is ignored, so two headers with equal IDs compare as 0.
        /// </summary>
        public int CompareTo(AutomationMacrosHeader other)
        {
            return ID.CompareTo(other.ID);
        }
    }
}
