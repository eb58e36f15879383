// Stand-in for LambdaConverters (not served here): DataTemplateSelector built from a lambda.
using System;
using System.Windows;
using System.Windows.Controls;

namespace LambdaConverters;

public static class TemplateSelector
{
    /// <summary>
    /// Chooses a template for each item of type <typeparamref name="T"/>; an item of another type gets none.
    /// </summary>
    public static DataTemplateSelector Create<T>(Func<TemplateSelectorArgs<T>, DataTemplate> selectFunction)
    {
        if (selectFunction == null) throw new ArgumentNullException(nameof(selectFunction));

        return new LambdaTemplateSelector<T>(selectFunction);
    }

    private sealed class LambdaTemplateSelector<T>(Func<TemplateSelectorArgs<T>, DataTemplate> select) : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
            => Arguments.TryCast(item, out T typed) ? select(new TemplateSelectorArgs<T>(typed, container)) : null;
    }
}
