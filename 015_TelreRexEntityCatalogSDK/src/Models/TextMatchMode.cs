namespace TelreRex.EntityCatalog.SDK.Models;

/// <summary>
/// How string values are compared.
/// </summary>
public enum TextMatchMode {
  /// <summary>
  /// Value startsWith string.
  /// </summary>
  StartsWith,

  /// <summary>
  /// Value contains string.
  /// </summary>
  Contains,

  /// <summary>
  /// Value equals to string.
  /// </summary>
  Exact
}
