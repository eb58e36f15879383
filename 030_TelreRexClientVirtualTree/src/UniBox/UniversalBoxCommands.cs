/*
 * Declares the routed UI commands that UniversalBox binds at class level, each with a display
 * text, a command name and UniversalBoxCommands as owner type, so key bindings and menus can raise
 * them on the control.
 */
using System.Windows.Input;

namespace TelreRex.Client.VirtualTree.UniBox
{
    public static class UniversalBoxCommands
    {
        public static ICommand SelectAll = new RoutedUICommand("Select all", "SelectAll", typeof(UniversalBoxCommands));
        public static ICommand DeselectAll = new RoutedUICommand("Deselect all", "DeselectAll", typeof(UniversalBoxCommands));

        public static ICommand SelectBranch = new RoutedUICommand("Select descendants", "SelectBranch", typeof(UniversalBoxCommands));
        public static ICommand DeselectBranch = new RoutedUICommand("Deselect descendants", "DeselectBranch", typeof(UniversalBoxCommands));

        public static ICommand ExpandAll = new RoutedUICommand("Expand all", "ExpandAll", typeof(UniversalBoxCommands));
        public static ICommand CollapseAll = new RoutedUICommand("Collpase all", "CollapseAll", typeof(UniversalBoxCommands));

        public static ICommand ExpandBranch = new RoutedUICommand("Expand descendants", "ExpandBranch", typeof(UniversalBoxCommands));
        public static ICommand CollapseBranch = new RoutedUICommand("Collapse descendants", "CollapseBranch", typeof(UniversalBoxCommands));

        /// <summary>
        /// Expand and Collapse share their display text with ExpandBranch and CollapseBranch but
        /// are separate commands with their own names.
        /// </summary>
        public static ICommand Expand = new RoutedUICommand("Expand descendants", "Expand", typeof(UniversalBoxCommands));
        public static ICommand Collapse = new RoutedUICommand("Collapse descendants", "Collapse", typeof(UniversalBoxCommands));

        /// <summary>
        /// UniversalBox runs Left as collapse-or-move-to-parent and Right as
        /// expand-or-move-to-next-item.
        /// </summary>
        public static ICommand Left = new RoutedUICommand("Collapse descendants or select parent", "Left", typeof(UniversalBoxCommands));
        public static ICommand Right = new RoutedUICommand("Expand descendants or select first", "Right", typeof(UniversalBoxCommands));
        public static ICommand BeginEdit = new RoutedUICommand("Edit", "BeginEdit", typeof(UniversalBoxCommands));
    }
}
