/*
 * XAML markup extension that draws a TelreRex kind as an ImageSource. It passes the kind and a
 * brush to the base CreateImageSource, and GetPathData resolves a kind to its path data through
 * PackIconTelreRexDataFactory.DataIndex.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace MahApps.Metro.IconPacks.TelreRex
{
    [MarkupExtensionReturnType(typeof(System.Windows.Media.ImageSource))]
    public class TelreRexImageExtension : BasePackIconImageExtension
    {
        public TelreRexImageExtension()
        {

        }

        public TelreRexImageExtension(PackIconTelreRexKind kind)
        {
            Kind = kind;
        }

        [ConstructorArgument("kind")]
        public PackIconTelreRexKind Kind { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // When Brush is null, Brushes.Black is used instead.
            return this.CreateImageSource(this.Kind, this.Brush ?? System.Windows.Media.Brushes.Black);
        }

        protected override string GetPathData(object iconKind)
        {
            string pathData = null;

            if (iconKind is PackIconTelreRexKind kind)
            {
                // A null DataIndex.Value skips the lookup, and an unknown kind leaves pathData
                // null, so both cases return null.
                PackIconTelreRexDataFactory.DataIndex.Value?.TryGetValue(kind, out pathData);
            }
            return pathData;
        }
    }
}
