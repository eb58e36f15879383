/*
 * Builds the text shown for a camera model in an edit field or in the tree.
 */
using System;
using Catel.MVVM.Converters;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.ViewModels;
using TelreRex.Configurator.ViewModels.TreeElements;
using TelreRex.IPCamsDesc;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    /// Returns text to edit field or to display in tree
    /// </summary>
    public class CameraModelConverter : ValueConverterBase<CameraModelDescription>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(CameraModelDescription value, Type targetType, object parameter)
        {
            if (value is null)
            {
                return string.Empty;
            }

            // With a name present, unknown models get the unknown-camera label as a prefix, e.g.
            // "<UnknownCamera> X100", and known ones show the name alone.
            if (!string.IsNullOrEmpty(value.Name))
            {
                return value.IsUnknown ? $"{Localization.UnknownCamera} {value.Name}" : value.Name;
            }

            // With no name, unknown models show only the label and known ones fall back to the
            // brand.
            return value.IsUnknown ? Localization.UnknownCamera : value.Brand;
        }
        #endregion
    }
}
