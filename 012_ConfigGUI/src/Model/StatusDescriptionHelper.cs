using System;
using System.Collections.Generic;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Model;

/// <summary>
/// Maps each status cause to the text shown to the user. A cause that is not listed has no entry,
/// so a lookup by index will throw.
/// </summary>
internal class StatusDescriptionHelper
{
    public static readonly Dictionary<Enum, string> StatusDescriptionMapping = new()
    {
        {
            StatusCause.ProcessingSlowDown,
            "Обрабатывается 0 к/cек"
        },
        {
            StatusCause.DecodingSlowDown,
            "Декодируется 0 к/cек"
        },
        {
            StatusCause.GettingSlowDown,
            "Получение 0 к/cек"
        },
        {
            StatusCause.MillisecondLagging,
            "Отставание более 500 мс "
        },
        {
            StatusCause.Reconnected,
            "Произошло переподключение"
        },
        {
            StatusCause.DecodingSkippedFrames,
            "Пропущены кадры при декодировании"
        },
        {
            StatusCause.ProcessingSkippedFrames,
            "Пропущены кадры при обработке"
        },
        {
            StatusCause.Working,
            "Работает"
        }
    };
}
