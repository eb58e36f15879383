/*
 * Converts a raster image to a given width, height and raster type.
 */
namespace TelreRex.Analytics.Core
{
    public interface IImageConverter
    {
        RasterImage Convert(RasterImage srcImage, int width, int height, RasterType rasterType);
    }
}
