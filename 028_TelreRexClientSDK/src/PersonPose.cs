/*
 * Flags for standing, squatting or lying poses; Description attributes hold the display text.
 */
using System.ComponentModel;

namespace TelreRex.Client.SDK;

[Flags]
public enum PersonPose {
    Undefined = 0,
    [Description("Стоит")]
    Standing = 1,
    [Description("Сидит")]
    Squatting = 2,
    [Description("Лежит")]
    Lying = 4
}
