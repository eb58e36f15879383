using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel;

/// <summary>
/// A direction of travel that a plate-recognition trigger can be limited to, as the list shows it.
/// </summary>
public sealed record DirectionItem(MovingDirection Direction, string Description)
{
    /// <summary>
    /// Any direction, then toward and away from the camera (which every server knows), then left
    /// and right (the servers with the new directions).
    /// </summary>
    public static IReadOnlyList<DirectionItem> TwoDirections { get; } =
    [
        new(MovingDirection.Unknown, "Любое"),
        new(MovingDirection.Toward, "Вниз"),
        new(MovingDirection.Backward, "Вверх"),
        new(MovingDirection.Left, "Влево"),
        new(MovingDirection.Right, "Вправо")
    ];
}
