using System;
using Catel.MVVM.Converters;
using TelreRex.Client.SDK;
using TelreRex.EventFeed.ViewModels;

namespace TelreRex.EventFeed.Views;

/// <summary>
/// Shows a move direction by its name, as the feeds' texts and exports name it (the event editors'
/// direction lists).
/// </summary>
public class DirectionNameConverter : ValueConverterBase<MoveDirection>
{
    protected override object Convert(MoveDirection value, Type targetType, object parameter) => value?.GetDirectionName();
}
