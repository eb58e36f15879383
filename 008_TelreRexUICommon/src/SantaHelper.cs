/*
 * Shows an element only during a short seasonal window around New Year.
 */
using System;
using System.Windows;
using System.Windows.Data;
using LambdaConverters;

namespace TelreRex.UICommon;

public static class SantaHelper
{
    #region Values

    public static readonly IValueConverter HoHo = ValueConverter.Create<object, Visibility>(_ =>
    {
        var date = DateOnly.FromDateTime(DateTime.Today); //только дата
        // In January through November the window began in the previous year's December, so the
        // window check still covers early January.
        var year = date.Month == 12 ? date.Year : date.Year - 1;
        var windowStart = new DateOnly(year, 12, 27);
        var windowEnd = windowStart.AddDays(14);
        // The strict comparisons make 13 visible days, between the 27th of December and 14 days
        // later.
        return date > windowStart && date < windowEnd ? Visibility.Visible : Visibility.Collapsed;
    });

    #endregion
}
