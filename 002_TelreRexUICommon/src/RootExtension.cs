/*
 * Two markup extensions that return the root object of the XAML being loaded, read from the
 * parser's IRootObjectProvider service, or null when that service is not available; they differ
 * only in their declared return type.
 */
using System;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xaml;

namespace TelreRex.UICommon;

[MarkupExtensionReturnType(typeof(ContentControl))]
public class RootObject : MarkupExtension
{
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        var provider = (IRootObjectProvider) serviceProvider.GetService(typeof(IRootObjectProvider));
        return provider?.RootObject;
    }
}

[MarkupExtensionReturnType(typeof(Catel.Windows.Controls.UserControl))]
public class RootCatelUserControl : MarkupExtension
{
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        var provider = (IRootObjectProvider) serviceProvider.GetService(typeof(IRootObjectProvider));

        return provider?.RootObject;
    }
}
