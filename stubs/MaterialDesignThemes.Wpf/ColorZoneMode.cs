// Stand-in for MaterialDesignThemes (not served here): the colouring of a ColorZone.
namespace MaterialDesignThemes.Wpf;

public enum ColorZoneMode
{
    /// <summary>
    /// The colours of the surrounding content.
    /// </summary>
    Standard,

    /// <summary>
    /// A light background.
    /// </summary>
    Light,
}
