using System;
using System.Collections.Generic;
using System.Drawing;

using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK {
    #region Types
    
    /// <summary>
    /// Immutable after construction; Data is stored as given, not copied.
    /// </summary>
    public class CompressedImage
    {
        /// <summary>
        /// Type of data compression
        /// </summary>
        public CompressedImageType Type { get; }

        /// <summary>
        /// Compressed data. The interpretation and treatment
        /// of the data depends on the compression type.
        /// </summary>
        public byte[] Data { get; }

        public CompressedImage(CompressedImageType type, byte[] data)
        {
            Type = type;
            Data = data;
        }
    }
    
    /// <summary>
    /// Data3D defaults to null when no preview is supplied.
    /// </summary>
    public class VirtualTestSampleImage
    {
        /// <summary>
        /// Type of data compression
        /// </summary>
        public CompressedImageType Type { get; }

        /// <summary>
        /// Compressed data. The interpretation and treatment
        /// of the data depends on the compression type.
        /// </summary>
        public byte[] Data { get; }
    
        /// <summary>
        /// Compressed "preview" image for virtual test samples
        /// </summary>
        public byte[] Data3D { get; }

        public VirtualTestSampleImage(CompressedImageType type, byte[] data, byte[] data3D = null)
        {
            Type = type;
            Data = data;
            Data3D = data3D;
        }
    }

    public class OverlayImageDescriptor
    {
        /// <summary>
        /// Esnosed image compression parameters
        /// </summary>
        public CompressedImage Image { get; }

        /// <summary>
        /// Destination rectangle on the input image
        /// </summary>
        public RectangleF Dest { get; }

        /// <summary>
        /// Additional information related to the image
        /// </summary>
        public string[] Info { get; }

        public OverlayImageDescriptor(CompressedImage image, RectangleF dest, string[] info)
        {
            Image = image;
            Dest = dest;
            Info = info;
        }
    }

    /// <summary>
    /// Image.Data is not in the JSON; the reader fills it from the binary message that follows.
    /// </summary>
    public class FrameResponseObject
    {
        /// <summary>
        /// Channel ID for recording analytics results from the camera
        /// </summary>
        public int ChannelID { get; set; }
        
        /// <summary>
        /// Image time stamp
        /// </summary>
        public DateTime Timestamp { get; set; }
        
        /// <summary>
        /// Image was processed with the camera settings
        /// </summary>
        public bool WasProcessed { get; set; }
        
        /// <summary>
        /// Detection result - a list of objects
        /// </summary>
        public IReadOnlyList<BaseAnalyticsObject> Objects { get; set; }
        
        /// <summary>
        /// Detection result - a list of events
        /// </summary>
        public IReadOnlyList<AnalyticsEvent> Events { get; set; }
        
        /// <summary>
        /// A list of images, only data compression parameters are sent back
        /// </summary>
        public CompressedData Image { get; set; }
        
        /// <summary>
        /// Overlay array added to the incoming frame
        /// </summary>
        public OverlayImageDescriptor Overlay { get; set; }
    }

    /// <summary>
    /// Keys are hyphenated names, unlike the underscore names used on detected objects.
    /// </summary>
    public class EventsResponseObject
    {
        /// <summary>List of camera events</summary>
        [JsonProperty(PropertyName = "events")]
        public IReadOnlyList<AnalyticsEvent> Events { get; set; }

        /// <summary>List of service events</summary>
        [JsonProperty(PropertyName = "service-events")]
        public IReadOnlyList<ServiceEvent> ServiceEvents { get; set; }

        /// <summary>List of alarm events with images for the last 30 seconds</summary>
        [JsonProperty(PropertyName = "alarm-events")]
        public IReadOnlyList<AlarmEvent> AlarmEvents { get; set; }

        /// <summary>List of images uploaded by request</summary>
        [JsonProperty(PropertyName = "images")]
        public IReadOnlyList<CompressedImage> Images { get; set; }

        /// <summary>List of compound events (composed of several simple events)</summary>
        [JsonProperty(PropertyName = "compound-events")]
        public IReadOnlyList<CompoundEvent> CompoundEvents { get; set; }
    }

    /// <summary>
    /// Data stays null after JSON parsing until the image bytes are attached separately.
    /// </summary>
    public class CompressedData
    {
        /// <summary>
        /// The number of frames between key frames (for example, I-frames for MJPEG).
        /// The value corresponds to the FrameIdx value from the camera settings.
        /// </summary>
        public int KeyFrameIdx { get; set; }

        /// <summary>
        /// The timestamp corresponding to image
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Is current frame color is inverted
        /// </summary>
        public bool IsInvertedColors { get; set; }

        /// <summary>
        /// Is current frame is key frame (I-frame)
        /// </summary>
        public bool IsKeyFrame { get; set; }

        /// <summary>
        /// Is current frame is substream
        /// </summary>
        public bool IsSubstream { get; set; }

        /// <summary>
        /// Type of decoding required for packets
        /// </summary>
        public ImageCodecType ImageCodecType { get; set; }

        /// <summary>
        /// Packet data
        /// </summary>
        public byte[] Data { get; set; }
    }
    #endregion
}
