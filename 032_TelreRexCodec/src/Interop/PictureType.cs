namespace TelreRex.Codec.Interop;

/// <summary>
/// Numbering follows FFmpeg's AVPictureType, so native values cast straight to it.
/// </summary>
public enum PictureType
{
    PICTURE_TYPE_NONE = 0, ///< Undefined
    PICTURE_TYPE_I = 1, ///< Intra
    PICTURE_TYPE_P = 2, ///< Predicted
    PICTURE_TYPE_B = 3, ///< Bi-dir predicted
    PICTURE_TYPE_S = 4, ///< S(GMC)-VOP MPEG-4
    PICTURE_TYPE_SI = 5, ///< Switching Intra
    PICTURE_TYPE_SP = 6, ///< Switching Predicted
    PICTURE_TYPE_BI = 7 ///< BI type
}
