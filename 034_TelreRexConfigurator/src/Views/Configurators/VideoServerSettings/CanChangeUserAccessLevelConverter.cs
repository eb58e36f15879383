/*
 * Turns a user name into a boolean. It is false only for the exact, case-sensitive names root and
 * guest, and true for every other name.
 */
using System;
using System.Windows;
using Catel.MVVM.Converters;

namespace TelreRex.Configurator.Views.Configurators.VideoServerSettings
{
    public class CanChangeUserAccessLevelConverter : ValueConverterBase<string>
    {
        protected override object Convert(string value, Type targetType, object? parameter)
        {
            return value != "root" && value != "guest";
        }
    }
}
