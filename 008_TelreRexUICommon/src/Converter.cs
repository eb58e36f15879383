/*
 * A set of ready-made WPF binding converters, each a static read-only field built once from
 * lambdas by the LambdaConverters factory and shared by every binding that references it. Most map
 * a single bound value to a visibility, text, boolean or another type. Where a second lambda is
 * given, it handles the reverse direction for two-way bindings. Converters with a typed parameter
 * read it from the binding's ConverterParameter as a string, byte, Type or object. A private
 * helper picks the Russian year word for ages, and one multi-value converter builds a centred
 * square clip from a width and a height.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using JetBrains.Annotations;
using LambdaConverters;
using TelreRex.UICommon.Helpers;

namespace TelreRex.UICommon
{
    public static class Converter
    {
        /// <summary>
        /// Returns a format string with a {0} placeholder, picking the year word first by the last
        /// digit and then by the last two digits. For example, 21 gives "год", 23 gives "года", and
        /// 12 and 25 give "лет". A negative age has a negative remainder, so it falls to the
        /// default "лет".
        /// </summary>
        private static string AgeToStringFunction(int age)
        {
            switch (age % 10)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                    // Numbers ending in 11 to 14 take the plural form even though their last digit
                    // is 1 to 4.
                    switch (age % 100)
                    {
                        case 11:
                        case 12:
                        case 13:
                        case 14:
                            return "{0} лет";
                    }

                    // The last digit is tested again only to split 1 from 2 to 4.
                    switch (age % 10)
                    {
                        case 1:
                            return "{0} год";
                        default:
                            return "{0} года";
                    }
                default:
                    return "{0} лет";
            }
        }

        /// <summary>
        /// Zero shows as empty text, and other values are formatted with the binding's culture. No
        /// reverse lambda is given.
        /// </summary>
        [PublicAPI] public static readonly IValueConverter TextIfNotZero = ValueConverter.Create<int, string>(e => e.Value != 0 ? e.Value.ToString(e.Culture) : string.Empty);

        /// <summary>
        /// Collapsed removes the element from layout, while the Hidden used by HiddenIfTrue below
        /// keeps its space reserved.
        /// </summary>
        [PublicAPI] public static readonly IValueConverter VisibleIfTrue  = ValueConverter.Create<bool, Visibility>(e => e.Value ? Visibility.Visible : Visibility.Collapsed);
        [PublicAPI] public static readonly IValueConverter VisibleIfNoZero = ValueConverter.Create<int , Visibility>(e => e.Value != 0 ? Visibility.Visible : Visibility.Collapsed);
        [PublicAPI] public static readonly IValueConverter VisibleIfZero   = ValueConverter.Create<int , Visibility>(e => e.Value == 0 ? Visibility.Visible : Visibility.Collapsed);

        [PublicAPI] public static readonly IValueConverter HiddenIfTrue = ValueConverter.Create<bool, Visibility>(e => e.Value ? Visibility.Hidden : Visibility.Visible);

        /// <summary>
        /// The parameter is parsed on every conversion with the current culture, so it must be
        /// present and numeric. The comparison is strict: value 5 with parameter "3" is true, and 3
        /// with "3" is false.
        /// </summary>
        [PublicAPI] public static readonly IValueConverter TrueIfMore       = ValueConverter.Create<int   , bool, string>(e => e.Value > int.Parse(e.Parameter));
        [PublicAPI] public static readonly IValueConverter TrueIfMoreFloat  = ValueConverter.Create<float , bool, string>(e => e.Value > float.Parse(e.Parameter));
        [PublicAPI] public static readonly IValueConverter TrueIfMoreDouble = ValueConverter.Create<double, bool, string>(e => e.Value > double.Parse(e.Parameter));

        [PublicAPI] public static readonly IValueConverter TrueIfLess       = ValueConverter.Create<int   , bool, string>(e => e.Value < int.Parse(e.Parameter));
        [PublicAPI] public static readonly IValueConverter TrueIfLessFloat  = ValueConverter.Create<float , bool, string>(e => e.Value < float.Parse(e.Parameter));
        [PublicAPI] public static readonly IValueConverter TrueIfLessDouble = ValueConverter.Create<double, bool, string>(e => e.Value < double.Parse(e.Parameter));

        /// <summary>
        /// Both null and "" count as empty, but a whitespace-only string does not.
        /// </summary>
        [PublicAPI] public static readonly IValueConverter TrueIfEmpty = ValueConverter.Create<string, bool>(e => string.IsNullOrEmpty(e.Value));

        /// <summary>
        /// A null value yields a null Type instead of throwing.
        /// </summary>
        [PublicAPI] public static readonly IValueConverter Type = ValueConverter.Create<object, Type>(e => e.Value?.GetType());

        /// <summary>
        /// The parameter is the base type. The result is true when the value's runtime type equals
        /// it, derives from it or implements it. A null value gives false.
        /// </summary>
        [PublicAPI] public static readonly IValueConverter IsAssignableFrom = ValueConverter.Create<object , bool        , Type>(e => e.Parameter.IsAssignableFrom(e.Value?.GetType()));

        [PublicAPI] public static readonly IValueConverter VisibleIfNotEmpty = ValueConverter.Create<string, Visibility>(e => string.IsNullOrEmpty(e.Value) ? Visibility.Collapsed : Visibility.Visible);
        [PublicAPI] public static readonly IValueConverter VisibleIfEmpty    = ValueConverter.Create<string, Visibility>(e => string.IsNullOrEmpty(e.Value) ? Visibility.Visible : Visibility.Collapsed);

        /// <summary>
        /// Whitespace-only text counts as empty here, unlike TrueIfEmpty.
        /// </summary>
        [PublicAPI] public static readonly IValueConverter TrueIfEmptyOrWhiteSpace    = ValueConverter.Create<string, bool>(e => string.IsNullOrWhiteSpace(e.Value));
        [PublicAPI] public static readonly IValueConverter TrueIfNotEmptyOrWhiteSpace = ValueConverter.Create<string, bool>(e => !string.IsNullOrWhiteSpace(e.Value));

        [PublicAPI] public static readonly IValueConverter VisibleIfNotEmptyOrWhiteSpace = ValueConverter.Create<string, Visibility>(e => string.IsNullOrWhiteSpace(e.Value) ? Visibility.Collapsed : Visibility.Visible);

        [PublicAPI] public static readonly IValueConverter VisibleIfFalse          = ValueConverter.Create<bool, Visibility>(e => e.Value ? Visibility.Collapsed : Visibility.Visible);
        /// <summary>
        /// Only an explicit false shows the element, and both null and true collapse it.
        /// </summary>
        [PublicAPI] public static readonly IValueConverter VisibleIfNotNullAndFalse = ValueConverter.Create<bool?, Visibility>(e => e.Value == false ? Visibility.Visible : Visibility.Collapsed);
        /// <summary>
        /// The same negation serves both directions, so this converter works in two-way bindings.
        /// </summary>
        [PublicAPI] public static readonly IValueConverter Inverse                 = ValueConverter.Create<bool, bool>(e => !e.Value, e => !e.Value);
        [PublicAPI] public static readonly IValueConverter InverseOrientation      = ValueConverter.Create<Orientation, Orientation>(e => e.Value == Orientation.Horizontal ? Orientation.Vertical : Orientation.Horizontal);
        /// <summary>
        /// Mirrors the value around 0.5, so 0.25 gives 0.75 and 1.5 gives -0.5.
        /// </summary>
        [PublicAPI] public static readonly IValueConverter InverseDouble           = ValueConverter.Create<double, double>(e => 1 - e.Value);

        [PublicAPI] public static readonly IValueConverter TrueIfNotNull = ValueConverter.Create<object, bool>(e => e.Value != null);
        [PublicAPI] public static readonly IValueConverter TrueIfNull    = ValueConverter.Create<object, bool>(e => e.Value == null);

        [PublicAPI] public static readonly IValueConverter VisibleIfNull    = ValueConverter.Create<object, Visibility>(e => e.Value == null ? Visibility.Visible : Visibility.Collapsed);
        [PublicAPI] public static readonly IValueConverter VisibleIfNotNull = ValueConverter.Create<object, Visibility>(e => e.Value != null ? Visibility.Visible : Visibility.Collapsed);

        /// <summary>
        /// For example, 10 with parameter "4" gives 2.5. A parameter of "0" gives infinity or NaN
        /// under double division instead of throwing.
        /// </summary>
        [PublicAPI] public static readonly IValueConverter DivideByParameter = ValueConverter.Create<double, double, string>(e => e.Value / double.Parse(e.Parameter));
        /// <summary>
        /// Forward builds a pixel-unit length. Back returns the length's number whatever its unit
        /// type.
        /// </summary>
        [PublicAPI] public static readonly IValueConverter GridLength        = ValueConverter.Create<double, GridLength>(e => new GridLength(e.Value), e => e.Value.Value);

        [PublicAPI] public static readonly IValueConverter MultiSelectionIfTrue = ValueConverter.Create<bool, SelectionMode>(e => e.Value ? SelectionMode.Multiple : SelectionMode.Single);

        [PublicAPI] public static readonly IValueConverter DaysOfWeekToString =
            ValueConverter.Create<DaysOfWeek, string>(
                e =>
                {
                    // Each set flag appends a leading space and a short day name in fixed
                    // Monday-first order. The final Trim drops the first space, so
                    // Monday|Wednesday gives "Пн Ср" and no flags give an empty string.
                    var str = new StringBuilder();
                    if ((e.Value & DaysOfWeek.Monday) != 0)
                        str.Append(" Пн");
                    if ((e.Value & DaysOfWeek.Tuesday) != 0)
                        str.Append(" Вт");
                    if ((e.Value & DaysOfWeek.Wednesday) != 0)
                        str.Append(" Ср");
                    if ((e.Value & DaysOfWeek.Thursday) != 0)
                        str.Append(" Чт");
                    if ((e.Value & DaysOfWeek.Friday) != 0)
                        str.Append(" Пт");
                    if ((e.Value & DaysOfWeek.Saturday) != 0)
                        str.Append(" Сб");
                    if ((e.Value & DaysOfWeek.Sunday) != 0)
                        str.Append(" Вс");

                    return str.ToString().Trim();
                });

        /// <summary>
        /// Keeps the red, green and blue channels and replaces alpha with the byte parameter, so
        /// 128 on opaque red gives half-transparent red.
        /// </summary>
        [PublicAPI] public static readonly IValueConverter ColorToTransparent = ValueConverter.Create<Color, Color, byte>(
            c => Color.FromArgb(c.Parameter, c.Value.R, c.Value.G, c.Value.B));

        /// <summary>
        /// Only solid brushes are measured; any other brush kind yields Magenta. If the lambda
        /// throws, the error strategy returns the binding's fallback or default value.
        /// </summary>
        [PublicAPI] public static readonly IValueConverter IdealForegroundBrush = ValueConverter.Create<Brush, Brush>(x =>
        {
            switch (x.Value)
            {
                case SolidColorBrush brush:
                    return ColorHelper.GetIdealBrush(brush.Color.GetBrightness());
            }

            return Brushes.Magenta;
        }, errorStrategy: ConverterErrorStrategy.UseFallbackOrDefaultValue);

        /// <summary>
        /// Same choice as IdealForegroundBrush, but for a bare Color, returning the colour of the
        /// chosen brush.
        /// </summary>
        [PublicAPI] public static readonly IValueConverter IdealForegroundColor = ValueConverter.Create<Color, Color>(x =>
        {
            return ColorHelper.GetIdealBrush(x.Value.GetBrightness()).Color;
        }, errorStrategy: ConverterErrorStrategy.UseFallbackOrDefaultValue);

        [PublicAPI] public static readonly IValueConverter ColorToBrush = ValueConverter.Create<uint?, SolidColorBrush>(e => e.Value.SolidColorBrush());
        [PublicAPI] public static readonly IValueConverter UintToColor = ValueConverter.Create<uint, Color>(e => e.Value.UIntToColor());

        [PublicAPI] public static readonly IValueConverter ChangeBrightness = ValueConverter.Create<SolidColorBrush, SolidColorBrush, string>(
            e =>
            {
                // Changes go to a copy, so the bound brush is left as it is, and a frozen brush
                // can still be adjusted.
                var @new = e.Value.Clone();

                // The parameter uses the invariant culture, so "0.2" parses the same in every
                // locale.
                var increase = float.Parse(e.Parameter, NumberStyles.Any, CultureInfo.InvariantCulture);

                // Adds the parsed amount to the colour channels in linear scRGB space, so a
                // negative parameter darkens the colour.
                @new.Color += Color.FromScRgb(1, increase, increase, increase);

                return @new;
            });

        [PublicAPI] public static readonly IValueConverter IsNotNull    = ValueConverter.Create<object, bool>(e => e.Value != null);
        [PublicAPI] public static readonly IValueConverter ToUpperCase  = ValueConverter.Create<string, string>(e => e.Value.ToUpper());
        /// <summary>
        /// Width and height are formatted with the current culture, for example "800x600".
        /// </summary>
        [PublicAPI] public static readonly IValueConverter ReadableSize = ValueConverter.Create<Size, string>(e => $"{e.Value.Width}x{e.Value.Height}");

        /// <summary>
        /// Null becomes empty text. On the way back, empty or unparsable text becomes null instead
        /// of a binding error.
        /// </summary>
        [PublicAPI] public static readonly IValueConverter NullableIntToString = ValueConverter.Create<int?, string>(
            e => e.Value?.ToString(e.Culture) ?? string.Empty,
            e =>
            {
                // NumberStyles.Any accepts signs, group separators and surrounding spaces in the
                // binding's culture, so " 1,234 " under an English culture gives 1234.
                if (!string.IsNullOrEmpty(e.Value) && int.TryParse(e.Value, NumberStyles.Any, e.Culture, out var i))
                    return i;

                return null;
            });

        /// <summary>
        /// For example, ["a", "b"] becomes "a, b".
        /// </summary>
        [PublicAPI] public static readonly IValueConverter StringsToLine = ValueConverter.Create<IEnumerable<string>, string>(e => string.Join(", ", e.Value));
        
        [PublicAPI] public static readonly IMultiValueConverter SizeToSquareGeometry = MultiValueConverter.Create<double, Geometry>(
            e =>
            {
                // The values are expected in the order width, then height.
                var w = e.Values[0];
                var h = e.Values[1];

                // The square's side is the shorter dimension, centred along the longer one. For
                // example, w=200 and h=100 give size 100 and offset 50, so the rectangle is (50,
                // 0, 100, 100).
                var size   = Math.Min(w, h);
                var offset = (Math.Max(w, h) - size) / 2;
                // Near-square areas, where less than one unit would be trimmed, get a null
                // geometry and so no clip.
                if (offset < 1)
                    return null;
                
                if (w > h)
                    return new RectangleGeometry(new Rect(offset, 0, size, size));
                else
                    return new RectangleGeometry(new Rect(0, offset, size, size));
            });

        /// <summary>
        /// For example, 22 becomes "22 года".
        /// </summary>
        [PublicAPI] public static readonly IValueConverter AgeToString =
            ValueConverter.Create<int, string>(
                e => string.Format(AgeToStringFunction(e.Value), e.Value));

        /// <summary>
        /// Two-way conversion between a TimeSpan and its total seconds, so 90.5 maps to 1 minute
        /// 30.5 seconds and back.
        /// </summary>
        [PublicAPI] public static readonly IValueConverter TimeSpanToSeconds =
            ValueConverter.Create<TimeSpan, double>(
                e => e.Value.TotalSeconds,
                e => TimeSpan.FromSeconds(e.Value));

        /// <summary>
        /// These copy the components one for one in both directions between the double-based types
        /// and their WPF counterparts.
        /// </summary>
        [PublicAPI] public static readonly IValueConverter PointD = ValueConverter.Create<PointD, Point>(e => new Point(e.Value.X, e.Value.Y), e => new PointD(e.Value.X, e.Value.Y));
        [PublicAPI] public static readonly IValueConverter SizeD  = ValueConverter.Create<SizeD, Size>(e => new Size(e.Value.Width, e.Value.Height), e => new SizeD(e.Value.Width, e.Value.Height));
        [PublicAPI] public static readonly IValueConverter RectD  = ValueConverter.Create<RectD, Rect>(e => new Rect(e.Value.X, e.Value.Y, e.Value.Width, e.Value.Height), e => new RectD(e.Value.X, e.Value.Y, e.Value.Width, e.Value.Height));

        [PublicAPI] public static readonly IValueConverter OrdinalConverter =
            ValueConverter.Create<ListBoxItem, string>(
                e =>
                {
                    var lbi = e.Value;

                    // An item that has no owning ListBox, or belongs to another kind of
                    // ItemsControl, shows as empty text.
                    if (!(ItemsControl.ItemsControlFromItemContainer(lbi) is ListBox listBox))
                        return "";

                    // A container the generator does not know gives index -1, which shows as "0".
                    var index = listBox.ItemContainerGenerator.IndexFromContainer(lbi);

                    // Converts the zero-based index to a one-based ordinal, so the first item
                    // shows "1".
                    return (index + 1).ToString();
                });
        
        [PublicAPI] public static readonly IValueConverter BooleanToWarningSymbol = ValueConverter.Create<bool, string>(e => e.Value ? "!" : string.Empty);

        /// <summary>
        /// Static Equals treats two nulls as equal and otherwise uses the value's own Equals. A
        /// string parameter from XAML therefore does not equal an int value: 1 and "1" compare
        /// false.
        /// </summary>
        [PublicAPI] public static readonly IValueConverter ObjectEqualityToBool           = ValueConverter.Create<object, bool      , object>(e => Equals(e.Value, e.Parameter));
        [PublicAPI] public static readonly IValueConverter ObjectEqualityToVisibility     = ValueConverter.Create<object, Visibility, object>(e => Equals(e.Value, e.Parameter) ? Visibility.Visible : Visibility.Collapsed);
        [PublicAPI] public static readonly IValueConverter ObjectEqualityToOppositeBool   = ValueConverter.Create<object, bool      , object>(e => !Equals(e.Value, e.Parameter));
    }
}
