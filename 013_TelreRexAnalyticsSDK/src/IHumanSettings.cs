/*
 * Contract for settings that bound detected human size between a minimum and a maximum.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK;

public interface IHumanSettings
{
        SizeF MinHumanSize { get; set; }
        SizeF MaxHumanSize { get; set; }
}
