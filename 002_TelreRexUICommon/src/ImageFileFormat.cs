/*
 * Four image formats; Jpg is an alias sharing Jpeg's value.
 */
namespace TelreRex.UICommon;

public enum ImageFileFormat
{
    Bmp,
    Jpeg,
    Png,
    Gif,
    Jpg = Jpeg,
}
