/*
 * Pan-tilt directions: None at 0, then four sides and four diagonals.
 */
namespace TelreRex.ptz
{
    internal enum PanTiltCommands
    {
        None = 0,
        Left,
        Right,
        Up,
        Down,
        UpLeft,
        UpRight,
        DownLeft,
        DownRight
    }
}
