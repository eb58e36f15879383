/*
 * Serves as the base for the 3D settings. Every derived 3D constructor runs this one first, so
 * each inherits the Engine string and zero depth bounds.
 */
namespace TelreRex.Analytics.Core;

public class DetectorSettings3D : DetectorSettings
{
  #region Properties

  public float MinDepth { get; init; }

  public float MaxDepth { get; init; }

  #endregion
  
  #region Lifecycle

  public DetectorSettings3D()
  {
    // Engine is inherited; a derived class or an object initializer can still replace it.
    Engine = "TelreRex 3D";
    MinDepth = 0f;
    MaxDepth = 0f;
  }

  #endregion
}
