/*
 * Carries detector settings of a type not modeled here: the type name as a string and a
 * string-keyed value bag.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK;

public sealed class UnknownDetectorSettings : DetectorSettings
{
  #region Properties
  
  /// <summary>
  /// Defaults to "Unknown"; the empty Values dictionary is also created per instance.
  /// </summary>
  public string RealDetectorType { get; set; } = "Unknown";
  
  public Dictionary<string, object> Values { get; set; } = new Dictionary<string, object>();
  
  #endregion
}
