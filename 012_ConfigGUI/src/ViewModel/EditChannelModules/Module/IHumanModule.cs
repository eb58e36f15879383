/*
 * Declares min and max human width and height, as doubles, that implementing modules must expose
 * read-write.
 */
#region

using JetBrains.Annotations;

using OpenCvSharp;

#endregion

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

public interface IHumanModule
{
    double MaxHumanSizeHeight { get; set; }

    double MaxHumanSizeWidth { get; set; }

    double MinHumanSizeHeight { get; set; }

    double MinHumanSizeWidth { get; set; }
}
