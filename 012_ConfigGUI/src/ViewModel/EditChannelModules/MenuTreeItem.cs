namespace ConfigGUI.ViewModel.EditChannelModules;

/// <summary>
/// An area of the channel editor's menu (EditChannelViewModel.MenuItems): selecting it opens the
/// area's editor.
/// </summary>
public abstract class MenuTreeItem : NotifyObject
{
    public AnalyticsAreaType AnalyticsAreaType { get; init; }

    public string Title { get; init; } = string.Empty;
}
