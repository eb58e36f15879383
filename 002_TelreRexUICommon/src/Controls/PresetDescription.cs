/*
 * Pairs a preset's display name with its index; ToString returns the name, so lists show it
 * directly.
 */
namespace TelreRex.UICommon.Controls
{
    public class PresetDescription
    {
        public string Name { get; }
        public int Index { get; }

        public PresetDescription(string name,int index)
        {
            Name = name;
            Index = index;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
