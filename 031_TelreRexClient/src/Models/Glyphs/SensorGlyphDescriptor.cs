using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// A sensor of a camera shown on a cell (temperature, live or in the archive).
/// </summary>
[DataContract(Namespace = "")]
public abstract class SensorGlyphDescriptor(Marker marker) : VideoCellGlyphDescriptor(marker);
