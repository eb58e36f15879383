/*
 * Yields whether a sequence holds at least as many items as an int parameter.
 */
using System;
using System.Collections;
using Catel.MVVM.Converters;

namespace TelreRex.Configurator.Converters
{
    public class IsEnumerableCountEqualOrMoreThanParameterConverter : ValueConverterBase<IEnumerable>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(IEnumerable value, Type targetType, object parameter)
        {
            // A null sequence or a null parameter counts as satisfied.
            if (value == null || parameter == null)
            {
                return true;
            }

            // A parameter that is not a boxed int, such as the text "2", skips the check and gives
            // true.
            if (parameter is int threshold)
            {
                var current = value.GetEnumerator();

                // At most threshold items are enumerated, so big sequences are not fully walked.
                // With threshold 3 and two items, the third MoveNext fails and the result is
                // false. A threshold of zero or less gives true.
                for (var i = 0; i < threshold; ++i)
                {
                    if (!current.MoveNext())
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion
    }
}
