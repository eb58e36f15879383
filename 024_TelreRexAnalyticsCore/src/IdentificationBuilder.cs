/*
 * Takes one photo, straightens its orientation and strips its metadata, then hands the image to an
 * IFaceIdentificationBuilder to get face properties and the face rectangle. It then cuts a small
 * square display photo around that face. BuildIdentification must run before DisplayPhoto,
 * FaceLocation and Identification hold values; until then they are unset.
 */
using System;
using JetBrains.Annotations;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace TelreRex.Analytics.Core
{
    internal class IdentificationBuilder
    {
        public Photo OriginalPhoto { get; }
        public Photo DisplayPhoto { get; private set; }
        public Rectangle FaceLocation { get; private set; }
        public FaceIdentificationProperties Identification { get; private set; }

        public IdentificationBuilder([NotNull] Photo originalPhoto)
        {
            OriginalPhoto = originalPhoto ?? throw new ArgumentNullException(nameof(originalPhoto));
        }

        public void BuildIdentification([NotNull] IFaceIdentificationBuilder identificationBuilder)
        {
            if (identificationBuilder == null)
            {
                throw new ArgumentNullException(nameof(identificationBuilder));
            }
            using Image<Bgr24> image = OriginalPhoto.GetImage().AutoOrient();
            image.RemoveMetadata();

            Identification = identificationBuilder.BuildFaceIdentification(image, out Rectangle faceLocation);
            FaceLocation = faceLocation;

            Image<Bgr24> displayPhoto = GetDisplayPhoto(image, faceLocation);
            DisplayPhoto = Photo.FromPixels(displayPhoto);
        }

        private static Image<Bgr24> GetDisplayPhoto(Image<Bgr24> originalPhoto, Rectangle faceLocation)
        {
            using (Image<Bgr24> squareCrop = originalPhoto.SquareCropEyes(faceLocation))
            {
                // The square crop is disposed here, while the resized copy goes back to the
                // caller; a 900×900 crop, for example, comes out 320×320.
                return squareCrop.Resize(320);
            }
        }
    }
}
