/*
 * Enumerates line shapes and an optional horizontal or vertical orientation.
 */
namespace RendaTra {
    public enum LineType {
        Vector,
        PolyLine,
        RuleLine
    }

    public enum LineOrientation {
        None,
        Horizontal,
        Vertical
    }
}
