namespace TelreRex.Client.SDK;

// The directions that Directions hands out, one class each, so that a direction is told by its type.

public sealed class UnknownMoveDirection : MoveDirection;

public sealed class UpMoveDirection : MoveDirection;

public sealed class DownMoveDirection : MoveDirection;

public sealed class LeftMoveDirection : MoveDirection;

public sealed class RightMoveDirection : MoveDirection;

public sealed class TowardMoveDirection : MoveDirection;

public sealed class BackwardMoveDirection : MoveDirection;

// A search filter's "any direction" entry; a search sends no direction for it.
public sealed class AnyMoveDirection : MoveDirection;
