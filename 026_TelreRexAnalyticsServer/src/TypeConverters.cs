/*
 * Extension converters used across the analytics server. They convert between camera marker
 * strings and `Marker` objects, and between recognition-state, shape, wagon-type and tri-state
 * boolean representations of the two SDKs. Most fall back to a default value for inputs they do
 * not match. The `NumberRecognitionState` overload throws instead.
 */
using System;
using System.Runtime.CompilerServices;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Analytics.SDK;

namespace TelreRex.AnalyticsServer
{
    public static class TypeConverters
    {
        public static Marker ConvertMarker(this string markerString)
        {
            if (string.IsNullOrEmpty(markerString))
            {
                return null;
            }
            
            try
            {
                var uri = new Uri(markerString);

                var host = uri.Host;

                var serverUuid = markerString.Substring(
                    markerString.ToLowerInvariant().IndexOf(host, StringComparison.Ordinal),
                    host.Length);

                // The path must be exactly a number. "/3" gives 3, while an empty or non-numeric
                // path throws and ends in null. If no port is given and the scheme has no default
                // port, `uri.Port` is -1.
                var cameraIndex = int.Parse(uri.AbsolutePath.TrimStart('/'));

                return Marker.ForCamera(Marker.ForServer(uri.Scheme, serverUuid, uri.Port), cameraIndex);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string ConvertMarker(this Marker marker)
        {
            try
            {
                var host = marker.OriginalHost ?? marker.Host;
                var port = marker.Port;

                if (marker.TryGetCameraIndex(out var cameraIndex))
                {
                    return port == null
                        ? $"{marker.ServerType}://{host}/{cameraIndex}"
                        : $"{marker.ServerType}://{host}:{port}/{cameraIndex}";
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlisted enum values throw rather than falling back to a default.
        /// </summary>
        public static RecognitionState Convert(this NumberRecognitionState lpaStatus) =>
            lpaStatus switch
            {
                NumberRecognitionState.Recognized => RecognitionStates.Recognized,
                NumberRecognitionState.NotRecognized => RecognitionStates.NotRecognized,
                NumberRecognitionState.NotFound => RecognitionStates.NotFound,
                _ => throw new ArgumentOutOfRangeException(nameof(lpaStatus), lpaStatus, null)
            };


        /// <summary>
        /// A null state, or any unmatched subtype, maps to `Recognized`, not to an error value.
        /// </summary>
        public static NumberRecognitionState Convert(this RecognitionState recognitionState) =>
            recognitionState switch
            {
                RecognizedState => NumberRecognitionState.Recognized,
                NotRecognizedState => NumberRecognitionState.NotRecognized,
                NotFoundState => NumberRecognitionState.NotFound,
                _ => NumberRecognitionState.Recognized
            };

        public static ShapeType Convert(this Shape shape) =>
            shape switch
            {
                Shape.Nothing => ShapeTypes.Nothing,
                Shape.Triangle => ShapeTypes.Triangle,
                Shape.Quadrangle => ShapeTypes.Quadrangle,
                Shape.Circle => ShapeTypes.Circle,
                _ => ShapeTypes.Nothing
            };

        /// <summary>
        /// Returns a Russian display label. Unlisted values get the same label as `Unknown`.
        /// </summary>
        public static string Convert(this WagonNumberType evWagonType) =>
            evWagonType switch
            {
                WagonNumberType.Unknown => "Неизвестный",
                WagonNumberType.Cargo => "Грузовой",
                WagonNumberType.Passenger => "Пассажирский",
                _ => "Неизвестный"
            };

        /// <summary>
        /// Null becomes `Maybe.Unknown`, so the reverse conversion below turns it back into null.
        /// </summary>
        public static Maybe Convert(this bool? b) =>
            b.HasValue
                ? b.Value ? Maybe.Yes : Maybe.No
                : Maybe.Unknown;

        /// <summary>
        /// Any value other than `Yes` or `No` becomes null, which makes this the inverse of the
        /// overload above.
        /// </summary>
        public static bool? Convert(this Maybe maybe)
        {
            return maybe switch
            {
                Maybe.Yes => true,
                Maybe.No => false,
                _ => null
            };
        }
    }
}
