/*
 * Supplies the two values false and true as a list for XAML bindings to use as a source.
 */
using System;
using System.Windows.Markup;

namespace TelreRex.UICommon
{
    public class BooleanBindingSourceExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new[] { false, true };
        }
    }
}
