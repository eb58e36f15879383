/*
 * Three OnlyChecked overloads narrow selectable car groups, colors and alarm conditions to the
 * items whose IsChecked is true; filtering is deferred until the result is enumerated.
 */
namespace TelreRex.EventFeed.ViewModels;

public static class LinqEx
{
    public static IEnumerable<SelectableCarGroup> OnlyChecked(this IEnumerable<SelectableCarGroup> source)
    {
        return source.Where(x => x.IsChecked);
    }
    
    public static IEnumerable<SelectableCarColor> OnlyChecked(this IEnumerable<SelectableCarColor> source)
    {
        return source.Where(x => x.IsChecked);
    }
    
    public static IEnumerable<SelectableAlarmCondition> OnlyChecked(this IEnumerable<SelectableAlarmCondition> source)
    {
        return source.Where(x => x.IsChecked);
    }
}
