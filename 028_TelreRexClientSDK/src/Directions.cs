/*
 * Provides one shared instance for each movement direction and a fixed rank that orders them.
 * MoveDirection compares two directions by asking GetOrder for the rank of each, so sorting runs
 * Unknown, Up, Down, Left, Right, Toward, Backward.
 */
namespace TelreRex.Client.SDK;

public static class Directions
{
    /// <summary>
    /// Неуказанное направление
    /// </summary>
    public static MoveDirection Unknown { get; } = new UnknownMoveDirection();

    /// <summary>
    /// Верх
    /// </summary>
    public static MoveDirection Up { get; } = new UpMoveDirection();

    /// <summary>
    /// Низ
    /// </summary>
    public static MoveDirection Down { get; } = new DownMoveDirection();

    /// <summary>
    /// Лево
    /// </summary>
    public static MoveDirection Left { get; } = new LeftMoveDirection();

    /// <summary>
    /// Право
    /// </summary>
    public static MoveDirection Right { get; } = new RightMoveDirection();

    /// <summary>
    /// Приблизитбся
    /// </summary>
    public static MoveDirection Toward { get; } = new TowardMoveDirection();

    /// <summary>
    /// Отдалиться
    /// </summary>
    public static MoveDirection Backward { get; } = new BackwardMoveDirection();

    /// <summary>
    /// Returns ranks 1 to 7 in the order above. Reference checks against the shared instances come
    /// first. Type checks follow, so a separately created instance of the same subclass gets the
    /// same rank. Any other subclass gets 0, which sorts before Unknown.
    /// </summary>
    internal static int GetOrder(MoveDirection direction)
    {
        if (direction == Unknown) return 1;
        
        if (direction == Up) return 2;

        if (direction == Down) return 3;

        if (direction == Left) return 4;

        if (direction == Right) return 5;

        if (direction == Toward) return 6;

        if (direction == Backward) return 7;
        
        if (direction is UnknownMoveDirection) return 1;

        if (direction is UpMoveDirection) return 2;

        if (direction is DownMoveDirection) return 3;

        if (direction is LeftMoveDirection) return 4;

        if (direction is RightMoveDirection) return 5;

        if (direction is TowardMoveDirection) return 6;

        if (direction is BackwardMoveDirection) return 7;

        return 0;
    }
}

/// <summary>
/// Направление
/// </summary>
public abstract class MoveDirection : IComparable, IComparable<MoveDirection>
{
    /// <summary>
    /// An argument that is not a MoveDirection becomes null through the as cast, so it compares as
    /// smaller and gives 1 instead of throwing.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo(obj as MoveDirection);
    }

    public int CompareTo(MoveDirection other)
    {
        // Null ranks below every direction, so for example Up.CompareTo(null) returns 1.
        if (other == null) return 1;

        // For example, Left (4) against Toward (6) gives a negative result.
        return Directions.GetOrder(this).CompareTo(Directions.GetOrder(other));
    }
}
