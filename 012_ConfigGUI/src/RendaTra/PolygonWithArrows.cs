namespace RendaTra.Shapes;

/// <summary>
/// The outline of a closed MyShape (a zone or a rectangle): the line through its points, closed
/// and filled.
/// </summary>
public class PolygonWithArrows : PolylineWithArrows
{
    protected override bool IsClosed => true;
}
