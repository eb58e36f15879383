/*
 * Picks item templates by integer parity, for alternating text styles.
 */
using System.Windows;
using System.Windows.Controls;
using LambdaConverters;

namespace TelreRex.UICommon;

internal static class Selector
{
    #region Values

    /// <summary>
    /// Odd values, including negative odd ones whose remainder is -1, get "WhiteBlack"; zero and
    /// even values get "BlackWhite".
    /// </summary>
    public static DataTemplateSelector AlternatingText =
        TemplateSelector.Create<int>(x => x.Item % 2 != 0
            ? (DataTemplate)((FrameworkElement)x.Container)?.FindResource("WhiteBlack")
            : (DataTemplate)((FrameworkElement)x.Container)?.FindResource("BlackWhite"));

    #endregion
}
