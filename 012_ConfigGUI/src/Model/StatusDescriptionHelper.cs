/*
 * Holds a static lookup from StatusCause values to the Russian text shown for each channel status.
 * The dictionary is filled once when the type is initialized, and a repeated key there would
 * throw.
 */
using System;
using System.Collections.Generic;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Model;

internal class StatusDescriptionHelper
{
    /// <summary>
    /// Keys are typed as Enum, so a lookup matches only a boxed StatusCause value; a different enum
    /// with the same number is a different key.
    /// </summary>
    public static readonly Dictionary<Enum, string> StatusDescriptionMapping = new()
    {
        {
            StatusCause.ZeroProcessingSpeed,
            "Обрабатывается 0 к/cек"
        },
        {
            StatusCause.ZeroDecodingSpeed,
            "Декодируется 0 к/cек"
        },
        {
            StatusCause.ZeroSourceReciveSpeed,
            "Получение 0 к/cек"
        },
        {
            StatusCause.LargeLagTime,
            "Отставание более 500 мс "
        },
        {
            StatusCause.HasReconnection,
            "Произошло переподключение"
        },
        {
            StatusCause.DecodingHasSkippedFrames,
            "Пропущены кадры при декодировании"
        },
        {
            StatusCause.ProcessingHasSkippedFrames,
            "Пропущены кадры при обработке"
        },
        {
            StatusCause.Works,
            "Работает"
        }
    };
}
