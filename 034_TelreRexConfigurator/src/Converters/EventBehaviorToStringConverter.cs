/*
 * Turns an EventBehavior value into its localized name for the settings table.
 */
using Catel.MVVM.Converters;
using TelreRex.Configurator.SDK;
using System;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    /// Возвращает строковое представление <see cref="TelreRex.EventBehavior"/> для отображения в таблице настроек
    /// </summary>
    public class EventBehaviorToStringConverter : ValueConverterBase<TelreRex.EventBehavior>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(TelreRex.EventBehavior value, Type targetType, object parameter)
        {
            switch (value)
            {
                // Reset, Drop and Queue get their own localized names. Any other value, such as a
                // number cast to the enum, shows "?". The default branch runs only when no case
                // matches, wherever it is placed.
                default:
                    return "?";

                case TelreRex.EventBehavior.Reset:
                    return Localization.EventBehavior_Reset;

                case TelreRex.EventBehavior.Drop:
                    return Localization.EventBehavior_Drop;

                case TelreRex.EventBehavior.Queue:
                    return Localization.EventBehavior_Queue;
            }
        }
        #endregion
    }
} 
