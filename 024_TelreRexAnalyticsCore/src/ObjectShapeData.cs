/*
 * Pairs a Shape with a Color and a Weight. The defaults are Shape.Nothing, black and -1.
 */
using System.Drawing;

namespace TelreRex.Analytics.Core;

public class ObjectShapeData
{
  #region Properties

  public Shape Shape { get; init; }

  public Color Color { get; init; }

  /// <summary>
  /// Weight is a public field, not an init property, so unlike Shape and Color it stays writable
  /// after construction.
  /// </summary>
  public float Weight;
  #endregion

  #region Lifecycle

  public ObjectShapeData()
  {
    Shape = Shape.Nothing;
    Color = Color.Black;
    Weight = -1f;
  }

  #endregion
}
