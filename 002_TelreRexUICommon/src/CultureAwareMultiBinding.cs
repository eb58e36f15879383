/*
 * The MultiBinding counterpart, taking its converter culture from CultureInfo.CurrentCulture at
 * construction time.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;

namespace TelreRex.UICommon
{
    public class CultureAwareMultiBinding : MultiBinding
    {
        public CultureAwareMultiBinding()
        {
            ConverterCulture = CultureInfo.CurrentCulture;
        }
    }
}
