/*
 * Builds face identification data from a BGR photo, optionally within a region, and reports where
 * the face was found. It also turns person add and edit requests into their identified forms.
 */
using System.Drawing;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace TelreRex.Analytics.Core.Services;

public interface IFaceIdentificationBuilder
{
    /// <summary>
    /// Both imported namespaces define Rectangle, so the SixLabors type is fully qualified here.
    /// </summary>
    FaceIdentificationProperties BuildFaceIdentification(Image<Bgr24> photo, out SixLabors.ImageSharp.Rectangle faceLocation, System.Drawing.RectangleF? region = null);
    IdentifiedPersonAddRequest BuildIdentifiedRequest(PersonAddRequest request);
    IdentifiedPersonEditRequest BuildIdentifiedRequest(EditPersonRequest request);
}
