/*
 * Hardware acceleration kinds, with None as zero and so the default.
 */
namespace TelreRex.Codec;

public enum HWAccelType
{
    None = 0,
    QSV = 1,
    CUVID = 2,
    RKMPP = 3
}
