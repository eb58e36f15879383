/*
 * Builds a XAML binding source of key-value pairs, one for each value of an enum type, with the
 * key being the value and the value being the text that the given converter produces for it under
 * the current culture.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace TelreRex.UICommon
{
    public class EnumBindingSourceWithTranslationExtension : MarkupExtension
    {
        [ConstructorArgument("Type")]
        public Type Type { get; set; }

        [ConstructorArgument("Converter")]
        public IValueConverter Converter { get; set; }

        [ConstructorArgument("SortByTranslation")]
        public bool SortByTranslation { get; set; } = false;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Converter must be set before this runs, and its result is cast to string, so a
            // converter that returns anything other than a string or null throws here.
            var resultDictionary = Enum.GetValues(Type).Cast<object>().ToDictionary(x => x,
                x => (string)Converter.Convert(x, typeof(string), null, CultureInfo.CurrentCulture));
            if (SortByTranslation)
            {
                // Entries are ordered by their translated text using the default string comparer.
                return resultDictionary.OrderBy(x => x.Value).ToArray();
            }
            return resultDictionary.ToArray();
        }
    }
}
