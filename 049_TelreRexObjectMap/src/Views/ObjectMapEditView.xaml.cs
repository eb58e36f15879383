using System.Windows;
using Catel.Windows.Controls;
using TelreRex.Client.Controls.TreeView;
using TelreRex.ObjectMap.ViewModels;

namespace TelreRex.ObjectMap.Views;

/// <summary>
/// ObjectMapEditView.xaml 的交互逻辑
/// </summary>
public partial class ObjectMapEditView : UserControl
{
    /// <summary>
    /// Only loads the edit panel markup.
    /// </summary>
    public ObjectMapEditView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// A folder of the maps tree opened or closed is kept in the widget's open folders. The event
    /// rises through the folders above it, which are left as they are. Without the list (before
    /// the view model starts, or once it closes and every folder shuts) nothing is kept.
    /// </summary>
    private void TreeItem_OnExpanded(object sender, RoutedEventArgs e)
    {
        if (e.OriginalSource == sender && ((FrameworkElement)sender).DataContext is TreeFolder folder
            && DataContext is ObjectMapEditViewModel { ExpandedFoldersID: not null } viewModel)
            viewModel.ExpandFolderCommand.Execute(folder);
    }

    private void TreeItem_OnCollapsed(object sender, RoutedEventArgs e)
    {
        if (e.OriginalSource == sender && ((FrameworkElement)sender).DataContext is TreeFolder folder
            && DataContext is ObjectMapEditViewModel { ExpandedFoldersID: not null } viewModel)
            viewModel.CollapseFolderCommand.Execute(folder);
    }
}
