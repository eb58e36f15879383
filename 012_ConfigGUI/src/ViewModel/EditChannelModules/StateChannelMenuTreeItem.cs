namespace ConfigGUI.ViewModel.EditChannelModules;

/// <summary>
/// The channel's state and statistics area, the first of the menu.
/// </summary>
public sealed class StateChannelMenuTreeItem : MenuTreeItem;
