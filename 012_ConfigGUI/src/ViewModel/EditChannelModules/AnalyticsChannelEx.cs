/*
 * Converts in both directions between a channel's source URI string and the SourceSchemeType enum.
 * The first method reads the scheme of AnalyticsChannel.Source and maps it to an enum value. The
 * second gives a default URI prefix for an enum value. Both methods catch every exception and fall
 * back to the realtime choice.
 */
using System;
using ConfigGUI.Model.Data;

namespace ConfigGUI.ViewModel.EditChannelModules
{
    public static class AnalyticsChannelEx
    {
        public static SourceSchemeType GetSourceSchemeType(this AnalyticsChannel analyticsChannel)
        {
            try
            {
                // A null channel or a null Source counts as realtime, with no parsing.
                if (analyticsChannel?.Source == null)
                    return SourceSchemeType.Realtime;

                var source = new Uri(analyticsChannel.Source);
                switch (source.Scheme)
                {
                    case "telrerex":
                        return SourceSchemeType.Realtime;
                    case "telrerexarchive":
                        return SourceSchemeType.Archive;
                    case "file":
                        return SourceSchemeType.File;
                    case "images":
                        return SourceSchemeType.Images;
                    case "images3d":
                        return SourceSchemeType.Images3D;
                    case "camera3d":
                        return SourceSchemeType.Camera3d;
                    case "rtsp":
                        return SourceSchemeType.Rtsp;
                    case "onvif":
                        return SourceSchemeType.External;
                }
                // An unlisted scheme throws only to reach the same Realtime fallback.
                throw new Exception("Unknown source type!");
            }
            catch
            {
                return SourceSchemeType.Realtime;
            }
        }

        public static string GetSourceSchemeType(this SourceSchemeType type)
        {
            try
            {
                switch (type)
                {
                    case SourceSchemeType.Realtime:
                        return "telrerex://";

                    case SourceSchemeType.Archive:
                        return "telrerexarchive://";

                    case SourceSchemeType.File:
                        // Gives a starting template: File yields a file URI rooted at C:\, which
                        // the method above parses back to File.
                        return "file:///C:\\";

                    case SourceSchemeType.Images:
                        return "images:///C:\\";

                    case SourceSchemeType.Images3D:
                        return "images3d:///C:\\";

                    case SourceSchemeType.Camera3d:
                        return "camera3d://localhost";

                    case SourceSchemeType.Rtsp:
                        return "rtsp://localhost:554";
                }
                // Enum values without a case, such as External, end in the catch.
                throw new Exception("Unknown source type!");
            }
            catch
            {
                return "telrerex";
            }
        }
    }
}
