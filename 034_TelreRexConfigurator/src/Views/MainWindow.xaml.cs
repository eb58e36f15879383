using TelreRex.Configurator.ViewModels;
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using TelreRex.UICommon;
using TelreRex.UICommon.Controls.TreeListView;

namespace TelreRex.Configurator.Views;

public partial class MainWindow : CatelWindow
{
    /// <summary>
    /// All behaviour of the window but the selection of the tree's nodes is declared in XAML.
    /// </summary>
    public MainWindow()
    {
        // Loads the XAML layout of the window.
        InitializeComponent();
    }

    /// <summary>
    /// The tree's selection is its nodes' IsSelected, which the view model follows: a click selects
    /// the node alone, Ctrl+click adds it to the selection or takes it out. A click on an expander
    /// only expands.
    /// </summary>
    private void OnTreePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var element = e.OriginalSource as DependencyObject;
        while (element is Visual and not TreeViewItem and not ToggleButton)
            element = VisualTreeHelper.GetParent(element);
        if (element is not TreeViewItem { DataContext: ITreeNodeViewModel node })
            return;

        e.Handled = true;
        if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
        {
            node.IsSelected = !node.IsSelected;
            return;
        }

        foreach (var other in ((MainWindowViewModel)DataContext).SelectedItemsViewModels.Where(other => other != node).ToArray())
            other.IsSelected = false;
        node.IsSelected = true;
    }
}
