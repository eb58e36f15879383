/*
 * Copies one stream-statistics snapshot into read-only display properties and adds a codec label
 * and two flags. The static Create factory turns a snapshot that may be null, plus its channel,
 * into an instance or into null.
 */
using System;
using System.Drawing;
using Catel.Data;
using Catel.MVVM;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.Configurator.SDK.Models.Channels.Settings;
using TelreRex.Settings;

namespace TelreRex.Configurator.ViewModels
{
    public class CameraStatisticsViewModel
    {
        public int FPS { get; }

        public int GroupOfPictures { get; }

        public Size PictureSize { get; }

        public int TrafficKeyFrames { get; }

        public int TrafficDeltaFrames { get; }

        public int Traffic { get; }

        public string CodecTypeLabel { get; }

        public bool IsRTSP_H264 { get; }

        public bool IsNotMjpeg { get; }

        public CameraStatisticsViewModel(TelreRexStreamStatistics model, bool isRTSP_H264)
        {
           FPS = model.FPS;
           GroupOfPictures = model.GroupOfPictures;
           PictureSize = model.PictureSize;
           TrafficKeyFrames = model.TrafficKeyFrames;
           TrafficDeltaFrames = model.TrafficDeltaFrames;
           Traffic = model.Traffic;
           IsRTSP_H264 = isRTSP_H264;
           // A missing codec gives the label "?". Only the Mjpeg codec has its label upper-cased,
           // and IsNotMjpeg is false only for that codec, so a null codec counts as not Mjpeg.
           CodecTypeLabel = model.CodecType?.ToString() ?? "?";
           if (model.CodecType == ImageCodecType.Mjpeg)
           {
               CodecTypeLabel = CodecTypeLabel.ToUpper();
           }
           IsNotMjpeg = model.CodecType != ImageCodecType.Mjpeg;
        }

        /// <summary>
        /// Returns null when there is no snapshot, so callers must handle a null view model. The
        /// RTSP H264 flag is worked out from the channel together with the descriptions service.
        /// </summary>
        public static CameraStatisticsViewModel Create(TelreRexStreamStatistics? original, SDK.Models.Channels.IVideoChannel channel, SDK.Models.ICameraModelDescriptionsService descriptionsService)
        {
            if (original == null) { return null; }
            return new CameraStatisticsViewModel(original, channel.IsRTSP_H264(descriptionsService));
        }
    }
}
