/*
 * Pan and tilt control: an async move by x and y, a support flag for each axis, and eight
 * fixed-direction moves.
 */
using System.Threading.Tasks;

namespace TelreRex.Client.SDK;

public interface IPtzPanTilt
{
    Task PanTiltAsync(float x, float y);

    bool IsHorizontalPanSupported { get; }
    bool IsVerticalPanSupported { get; }

    void Left();
    void Right();
    void Up();
    void Down();

    void UpLeft();
    void UpRight();
    void DownLeft();
    void DownRight();
}
