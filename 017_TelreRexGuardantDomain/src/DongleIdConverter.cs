/*
 * Lets component-model conversion build a DongleId from hex text and leaves any other source to
 * the base converter.
 */
using System.ComponentModel;
using System.Globalization;

namespace TelreRex.Guardant.Domain;

public sealed class DongleIdConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type? sourceType)
    {
        return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
    {
        if (value is string stringValue && DongleId.TryParse(stringValue, out var dongleId))
        {
            return dongleId;
        }

        // Unparsable strings and other types go to the base converter, which throws
        // NotSupportedException rather than returning null.
        return base.ConvertFrom(context, culture, value) ?? throw new NotSupportedException();
    }
}
