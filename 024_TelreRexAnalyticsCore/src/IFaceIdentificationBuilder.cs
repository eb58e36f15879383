using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Строит параметры идентификации лица по фотографии и определяет положение лица на ней.
    /// </summary>
    public interface IFaceIdentificationBuilder
    {
        /// <summary>
        /// Returns the identification properties and also gives the face location in the photo
        /// through an out parameter.
        /// </summary>
        FaceIdentificationProperties BuildFaceIdentification(Image<Bgr24> photo, out Rectangle faceLocation);
    }
}
