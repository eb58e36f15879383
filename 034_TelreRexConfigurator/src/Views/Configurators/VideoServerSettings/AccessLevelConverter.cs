/*
 * A WPF value converter that shows an AccessLevel in bindings as the text returned by its
 * ToUserFriendlyString extension.
 */
using Catel.MVVM.Converters;
using TelreRex.Enterprise.Domain.Shared.Security;
using System;

namespace TelreRex.Configurator.Views.Configurators.VideoServerSettings
{
    public class AccessLevelConverter : ValueConverterBase<AccessLevel>
    {
        protected override object? Convert(AccessLevel value, Type targetType, object? parameter)
        {
            return value.ToUserFriendlyString();
        }
    }
}
