namespace TelreRex.Client.Controls;

/// <summary>
/// A view that shows a video panel (the archive view presentation).
/// </summary>
public interface IVideoPanelView
{
}
