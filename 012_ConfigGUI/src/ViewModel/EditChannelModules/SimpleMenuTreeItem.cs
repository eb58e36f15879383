namespace ConfigGUI.ViewModel.EditChannelModules;

/// <summary>
/// A menu area with no items of its own: source, common settings, automation, services, groups.
/// </summary>
public sealed class SimpleMenuTreeItem : MenuTreeItem;
