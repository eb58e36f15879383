/*
 * XAML markup extension that yields a PackIconTelreRex for a TelreRex kind. The kind comes from
 * the constructor argument or the Kind property, and ProvideValue passes this extension and that
 * kind to PackIconExtensionHelper.GetPackIcon.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace MahApps.Metro.IconPacks.TelreRex
{
    [MarkupExtensionReturnType(typeof(PackIconTelreRex))]
    public class TelreRexIconExtension : BasePackIconExtension
    {
        public TelreRexIconExtension()
            : base()
        { }

        public TelreRexIconExtension(PackIconTelreRexKind kind)
        {
            Kind = kind;
        }

        [ConstructorArgument("kind")]
        public PackIconTelreRexKind Kind { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return PackIconExtensionHelper.GetPackIcon<PackIconTelreRex, PackIconTelreRexKind>(this, this.Kind);
        }
    }
}
