/*
 * Supplies every value of the enum type named in XAML as a binding source list.
 */
using System;
using System.Windows.Markup;

namespace TelreRex.UICommon
{
    public class EnumBindingSourceExtension : MarkupExtension
    {
        private readonly Type _type;

        public EnumBindingSourceExtension(Type type)
        {
            _type = type;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The values come back in the order Enum.GetValues gives them, and a type that is not
            // an enum makes that call throw.
            return Enum.GetValues(_type);
        }
    }
}
