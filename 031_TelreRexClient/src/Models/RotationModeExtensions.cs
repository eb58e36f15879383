using System.Windows.Media.Imaging;
using TelreRex.Play.Video;

namespace TelreRex.Client.Models;

/// <summary>
/// A channel's rotation (quarter turns) as WPF draws it and as the exporter writes it (degrees).
/// </summary>
public static class RotationModeExtensions
{
    public static Rotation ToWpfRotation(this RotationMode mode) => (Rotation)(int)mode;

    public static RotationMode FromWpfRotation(this Rotation rotation) => (RotationMode)(int)rotation;

    public static TelreRex.Codec.Export.RotationMode ToExportRotation(this RotationMode mode) => (TelreRex.Codec.Export.RotationMode)((int)mode * 90);
}
