/*
 * Pass direction with explicit values 1 and 2, so a default value of 0 matches no member.
 */
namespace TelreRex.Integration.PercoWeb.Models.Perco;

public enum DirectionType
{
    Entry = 1,
    Exit = 2,
}
