namespace ConfigGUI.Model.Video;

/// <summary>
/// A controller whose frames carry depth: the 3D camera and the 3D image folder.
/// </summary>
public interface I3DVideoController
{
}
