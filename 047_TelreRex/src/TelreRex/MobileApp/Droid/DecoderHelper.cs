/*
 * Reads the device's media codec list and answers two questions: a text listing of every decoder
 * and encoder with its MIME types, and an ordered list of decoder names for one MIME type and
 * frame size. Decoders are first put in hardware-before-software order with IsSoftware. When the
 * format gives a width and height, only decoders that support that size are kept, reordered by the
 * widest width they allow at that height. Each public method disposes its MediaCodecList in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Media;
using Java.Lang;

namespace TelreRex.MobileApp.Droid
{
    public static class DecoderHelper
    {
        private static readonly Dictionary<string, List<string>> KnownDecoders = new Dictionary<string, List<string>>();

        /// <summary>
        /// Получить все доступные кодировщики и декодировщики
        /// </summary>
        /// <returns>ValueTuple список декодировщиков + список кодировщиков</returns>
        public static (IReadOnlyList<string> decoders, IReadOnlyList<string> encoders) GetAvailableCodecs()
        {
            // Each entry reads "name types: a, b". ToList runs both queries before the finally
            // block disposes the list.
            var list = new MediaCodecList(MediaCodecListKind.AllCodecs);
            try
            {
                var codecInfos = list
                    .GetCodecInfos();

                return (
                    codecInfos
                        .Where(x => !x.IsEncoder)
                        .Select(x => x.Name + " types: " + string.Join(", ", x.GetSupportedTypes()))
                        .ToList(),
                    codecInfos
                        .Where(x => x.IsEncoder)
                        .Select(x => x.Name + " types: " + string.Join(", ", x.GetSupportedTypes()))
                        .ToList()
                );
            }
            finally
            {
                list.Dispose();
            }
        }
        
        /// <summary>
        /// Получить список кодеков
        /// </summary>
        /// <param name="mimeType">MIME тип видеопотока</param>
        /// <param name="format">Формат медиабуфера</param>
        /// <returns>перечисление доступных кодеков</returns>
        public static IEnumerable<string> GetDecoders(string mimeType, MediaFormat format)
        {
            // Returns decoder names for mimeType, best candidate first.
            var list = new MediaCodecList(MediaCodecListKind.AllCodecs);
            try
            {
                var codecInfos = list.GetCodecInfos();
                var codecInfoQuery = codecInfos.Where(x => !x.IsEncoder);
                var mimeTypeCodecInfos = codecInfoQuery
                    .Where(x => x.GetSupportedTypes().Contains(mimeType))
                    .ToList();
                // OrderBy puts false before true, so codecs that IsSoftware calls hardware come
                // first. Within each group, OrderBy keeps the codec list's own order. The query is
                // lazy and is evaluated in the loop below or in the fallback.
                var hardwareFirstCodecInfos = mimeTypeCodecInfos
                    .Where(x => !x.IsEncoder)
                    .OrderBy(x => IsSoftware(x.Name));
                try
                {
                    var sizeCapableDecoders = new List<CapabibiltiesData>();
                    // GetInteger throws when the format has no width or height. The catch below
                    // then returns the decoders without the size check.
                    var width = format.GetInteger(MediaFormat.KeyWidth);
                    var height = format.GetInteger(MediaFormat.KeyHeight);
                    foreach (var codecInfo in hardwareFirstCodecInfos)
                    {
                        var name = codecInfo.Name;
                        // Names containing ".secure" are left out of the size-checked result.
                        if (name.Contains(".secure"))
                            continue;

                        var codecInfoSupportedTypes = codecInfo.GetSupportedTypes();
                        // Capabilities are read for every type the codec supports, not only
                        // mimeType, so one codec name can be added more than once.
                        var codecInfoCapabilities = codecInfoSupportedTypes
                            .Select(x => codecInfo.GetCapabilitiesForType(x));
                        foreach (var capabilities in codecInfoCapabilities)
                        {
                            try
                            {
                                // GetSupportedWidthsFor throws IllegalArgumentException for an
                                // unsupported height. That capability is then skipped, and the
                                // rest are still checked.
                                var support = capabilities.VideoCapabilities.IsSizeSupported(width, height);
                                if (support)
                                {
                                    var widths = capabilities.VideoCapabilities.GetSupportedWidthsFor(height);
                                    sizeCapableDecoders.Add(new CapabibiltiesData
                                    {
                                        MaxWidth = (int)widths.Upper,
                                        Name = name,
                                    });
                                }
                            }
                            catch (IllegalArgumentException)
                            {
                                /*NOP*/
                            }
                        }
                    }

                    // Comparison orders by MaxWidth, largest first: a decoder allowing 4096 comes
                    // before one allowing 1920.
                    sizeCapableDecoders.Sort(Comparison);
                    return sizeCapableDecoders.Select(x => x.Name);
                }
                catch (System.Exception)
                {
                    // Any failure in the size check returns every decoder for the MIME type in
                    // hardware-first order, without the size filter or the ".secure" exclusion.
                    return hardwareFirstCodecInfos
                        .Select(x => x.Name);
                }
            }
            finally
            {
                list.Dispose();
            }
        }

        /// <summary>
        /// One size-capable decoder, paired with the widest width it supports at the requested
        /// height.
        /// </summary>
        private class CapabibiltiesData
        {
            public string Name;
            public int MaxWidth;
        }
        
        /// <summary>
        /// Negative when x is wider, so wider entries sort first. Equal widths compare as 0.
        /// </summary>
        private static int Comparison(CapabibiltiesData x, CapabibiltiesData y)
        {
            if (x.MaxWidth > y.MaxWidth)
                return -1;

            if (x.MaxWidth < y.MaxWidth)
                return 1;

            return 0;
        }

        /// <summary>
        /// Является ли codecName аппаратным или программным кодеком
        /// </summary>
        /// <param name="codecName">название кодека</param>
        /// <returns>true - sw, false - hw</returns>
        private static bool IsSoftware(string codecName)
        {
            // Prefixes are tested in order: OMX.Exynos counts as hardware, OMX.google. as
            // software, any other OMX. name as hardware, and any name without that prefix as
            // software.
            if (codecName.StartsWith("OMX.Exynos"))
                return false;

            if (codecName.StartsWith("OMX.google."))
                return true;

            if (codecName.StartsWith("OMX."))
                return false;

            return true;
        }
    }
}
