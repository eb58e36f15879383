/*
 * Per-object detection record holding id, bounding box, timestamp and trace id, an optional
 * identification match and class-properties id, identification properties, and an image given by a
 * numeric id, an S3 id or an attached photo.
 */
using System.Drawing;

namespace TelreRex.Analytics.Core;

public class ObjectDataInfo
{
    public int Id { get; set; }

    public RectangleF BoundingBox { get; set; }

    public DateTime Timestamp { get; set; }

    public int? IdentifyMatch { get; set; }

    public Guid TraceId { get; set; }

    public Guid? ClassPropertiesId { get; set; }

    public IdentificationProperties ObjectIdentification { get; set; }

    public int? ImageId { get; set; }

    public Guid? S3ImageId { get; set; }

    public PhotoWithData Photo { get; set; }
}
