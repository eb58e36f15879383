/*
 * Derives a face identification and a display thumbnail from one photo. The photo is auto-oriented
 * into a copy and its metadata is stripped. The injected builder then returns the identification
 * and face rectangle, and a square crop around the face is scaled down to 320 pixels.
 * DisplayPhoto, FaceLocation and Identification keep their defaults until BuildIdentification
 * runs.
 */
using System;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace TelreRex.Analytics.Core.Services;

internal class IdentificationBuilder
{
    public IdentificationBuilder(Photo originalPhoto)
        => OriginalPhoto = originalPhoto ?? throw new ArgumentNullException(nameof(originalPhoto));

    private Photo OriginalPhoto { get; }

    public Photo DisplayPhoto { get; private set; }

    public Rectangle FaceLocation { get; private set; }

    public FaceIdentificationProperties Identification { get; private set; }

    public void BuildIdentification(IFaceIdentificationBuilder identificationBuilder)
    {
        if (identificationBuilder == null)
            throw new ArgumentNullException(nameof(identificationBuilder));

        var sourceImage = OriginalPhoto.GetImage();

        // Orienting before detection makes the face rectangle match the pixels that are later
        // cropped. The oriented copy is disposed when the method ends.
        using var rotatedImage = sourceImage.AutoOrient();
        rotatedImage.Metadata.RemoveMetadata();

        Identification = identificationBuilder.BuildFaceIdentification(rotatedImage, out var faceLocation);
        FaceLocation = faceLocation;

        var displayPhoto = GetDisplayPhoto(rotatedImage, faceLocation);
        DisplayPhoto = Photo.FromPixels(displayPhoto);
    }

    private static Image<Bgr24> GetDisplayPhoto(Image<Bgr24> originalPhoto, Rectangle faceLocation)
    {
        using var squareImage = originalPhoto.SquareCropEyes(faceLocation);
        // Resize returns a new image, so the intermediate square crop can be disposed on return.
        return squareImage.Resize(320);
    }
}
