namespace ConfigGUI.Resources.Controls;

/// <summary>
/// The channel editor's zoom and pan around the video: UICommon's ZoomBorder, which the object
/// map (049) shares, under the name ConfigGUI's views use.
/// </summary>
public class ZoomBorder : TelreRex.UICommon.ZoomBorder
{
}
