/*
 * Defines nine fixed playback speeds, the powers of two from 1/16 to 16, each with a display
 * label.
 */
namespace TelreRex.Client.Models;

public class PlayerSpeed(float value, string description)
{
    public static IReadOnlyList<PlayerSpeed> All { get; } =
    [
        new PlayerSpeed(0.0625f, "x1/16"),
        new PlayerSpeed(0.125f, "x1/8"),
        new PlayerSpeed(0.25f, "x1/4"),
        new PlayerSpeed(0.5f, "x1/2"),
        new PlayerSpeed(1, "x1"),
        new PlayerSpeed(2, "x2"),
        new PlayerSpeed(4, "x4"),
        new PlayerSpeed(8, "x8"),
        new PlayerSpeed(16, "x16")
    ];

    public float Value { get; } = value;
    public string Description { get; } = description ?? throw new ArgumentNullException(nameof(description));

    /// <summary>
    /// Uses exact float equality, so Find(0.25f) matches x1/4, while Find(0.3f) returns null.
    /// </summary>
    public static PlayerSpeed? Find(float speed)
    {
        return All.FirstOrDefault(s => s.Value == speed);
    }
}
