using System.Windows;
using System.Windows.Controls;
using TelreRex.VideoPanel.ViewModels;

namespace TelreRex.VideoPanel.Views;

public partial class VideoPanelWidgetView
{
    public VideoPanelWidgetView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// A tree's selection can't be bound: the view hands it to the widget's view model.
    /// </summary>
    private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        if (DataContext is VideoPanelWidgetViewModel viewModel)
            viewModel.SelectedTreeViewItem = e.NewValue as WidgetVideoPanelsTreeItemViewModel;
    }

    /// <summary>
    /// A name left empty in the name box gets a unique one when the box loses focus.
    /// </summary>
    private void OnNameLostFocus(object sender, RoutedEventArgs e)
    {
        if (DataContext is VideoPanelWidgetViewModel viewModel)
            viewModel.OnTextBoxLostFocusCommand.Execute(null);
    }

    /// <summary>
    /// A tree item's menu, as it opens, has the widget's view model refresh its commands for the item.
    /// </summary>
    private void OnTreeItemMenuOpened(object sender, RoutedEventArgs e)
    {
        if (DataContext is VideoPanelWidgetViewModel viewModel && sender is ContextMenu { PlacementTarget: FrameworkElement { DataContext: WidgetVideoPanelsTreeItemViewModel item } })
            viewModel.UpdateContextMenuCommands.Execute(item);
    }
}
