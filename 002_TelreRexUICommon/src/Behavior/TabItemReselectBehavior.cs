/*
 * When the tab that is already selected is clicked, the behavior deselects and reselects it.
 * Selection handlers then fire again, so a second click on the current tab acts like a fresh
 * selection.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Catel.Reflection;
using Catel.Windows.Interactivity;

namespace TelreRex.UICommon.Behavior;

public class TabItemReselectBehavior : BehaviorBase<TabItem>
{
    protected override void Initialize()
    {
        base.Initialize();

        if (AssociatedObject != null)
        {
            AssociatedObject.PreviewMouseLeftButtonDown += ItemOnMouseLeftButtonDown;
        }
    }

    protected override void Uninitialize()
    {
        if (AssociatedObject != null)
        {
            AssociatedObject.PreviewMouseLeftButtonDown -= ItemOnMouseLeftButtonDown;
        }

        base.Uninitialize();
    }

    private void ItemOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Runs in the preview phase, before the tab's own click handling. An unselected tab is
        // left to select itself normally.
        if (AssociatedObject.IsSelected)
        {
            AssociatedObject.IsSelected = false;

            AssociatedObject.IsSelected = true;
        }
    }
}
