using TelreRex.Client.Localization;
using TelreRex.Client.SDK;

namespace TelreRex.EventFeed.ViewModels;

public static class DirectionHelper
{
    /// <summary>
    /// Vertical and toward/backward directions share the down/up labels; any other type shows as
    /// unknown.
    /// </summary>
    public static string GetDirectionName(this MoveDirection direction) => direction switch
    {
        DownMoveDirection or TowardMoveDirection => Global.Language.DirectionDown,
        UpMoveDirection or BackwardMoveDirection => Global.Language.DirectionUp,
        LeftMoveDirection => Global.Language.DirectionLeft,
        RightMoveDirection => Global.Language.DirectionRight,
        _ => Global.Language.DirectionUnknown
    };
}
