/*
 * Image shapes without JSON attributes: a request lists image IDs, a response returns EventData
 * items.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK
{
    public class EventImage
    {
        public string MediaType { get; set; }
        
        /// <summary>
        /// ArraySegment is an offset and count into an array, so read the segment, not its whole
        /// Array.
        /// </summary>
        public ArraySegment<byte> Data { get; set; }
        
        public string EventImageID { get; set; }
        
        public string EventSceneImageID { get; set; }
    }
    
    public class GetImagesRequest
    {
        public IReadOnlyList<string> ImagesIds { get; set; }
    }
    
    public class GetImagesResponse
    {
        public IReadOnlyList<EventData> Images { get; set; }
    }
}
