/*
 * Maps a nullable video recording mode to its localized label for display. The alias RecodingMode
 * names TelreRex.Settings.VideoRecordingMode, and each of the five named modes has its own text.
 */
using Catel.MVVM.Converters;

using SDK = TelreRex.Configurator.SDK;
using RecodingMode = TelreRex.Settings.VideoRecordingMode;

using System;

namespace TelreRex.Configurator.Converters
{
    public class VideoRecordingModeConverter : ValueConverterBase<RecodingMode?>
    {
        protected override object Convert(RecodingMode? value, Type targetType, object parameter)
        {
            // A missing mode yields null, so the bound element shows no label at all rather than a
            // placeholder.
            if (!value.HasValue)
            {
                return null;
            }

            switch (value.Value)
            {
                case RecodingMode.Disabled:
                    return SDK.Localization.Recording_Disabled;

                case RecodingMode.OneFramePerMinute:
                    return SDK.Localization.Recording_OneFramePerMinute;

                case RecodingMode.TenFramesPerMinute:
                    return SDK.Localization.Recording_TenFramesPerMinute;

                case RecodingMode.KeysFrames:
                    return SDK.Localization.Recording_KeysFrames;

                case RecodingMode.AllFrames:
                    return SDK.Localization.Recording_AllFrames;

                // Any value outside the five listed modes, such as an undefined numeric value,
                // shows a question mark.
                default:
                    return "?";
            }
        }
    }
}
