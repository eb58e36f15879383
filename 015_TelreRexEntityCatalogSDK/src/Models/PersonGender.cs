namespace TelreRex.EntityCatalog.SDK.Models;

/// <summary>
/// Person gender.
/// </summary>
public enum PersonGender {
  /// <summary>
  /// Male.
  /// </summary>
  Male,

  /// <summary>
  /// Female.
  /// </summary>
  Female,

  /// <summary>
  /// Unspecified.
  /// </summary>
  Unspecified
}
