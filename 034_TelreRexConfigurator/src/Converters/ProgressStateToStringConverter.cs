/*
 * Turns a video server ProgressState into its localized display text.
 */
using System;
using Catel.MVVM.Converters;
using TelreRex.Configurator.SDK;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    ///  Return text for video server progress state
    /// </summary>
    public class ProgressStateToStringConverter : ValueConverterBase<ProgressState>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(ProgressState value, Type targetType, object parameter)
        {
            switch (value)
            {
                case ProgressState.NotStarted:
                    return Localization.ProgressState_NotStarted;

                case ProgressState.InProgress:
                    return Localization.ProgressState_InProgress;

                case ProgressState.Done:
                    return Localization.ProgressState_Done;

                // Values other than the three named states show the localized unknown-state text.
                default:
                    return Localization.ProgressState_Unknown;
            }
        }
        #endregion
    }
}
