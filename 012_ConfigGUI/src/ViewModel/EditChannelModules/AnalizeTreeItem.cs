using System.Collections.ObjectModel;

namespace ConfigGUI.ViewModel.EditChannelModules;

/// <summary>
/// The analysis area: one item per detector module of the channel.
/// </summary>
public sealed class AnalizeTreeItem : MenuTreeItem
{
    public ObservableCollection<MenuModuleTreeItem> Items { get; init; } = [];
}
