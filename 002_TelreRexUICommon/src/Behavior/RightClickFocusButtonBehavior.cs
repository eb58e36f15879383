/*
 * Opens a button's context menu on a right mouse press and anchors it to the button itself. It
 * hooks in through the base class's Initialize and Uninitialize steps instead of attach and
 * detach.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Catel.Windows.Interactivity;

namespace TelreRex.UICommon.Behavior
{
    public class RightClickFocusButtonBehavior : BehaviorBase<Button>
    {
        protected override void Initialize()
        {
            base.Initialize();

            if (AssociatedObject != null)
                AssociatedObject.PreviewMouseRightButtonDown += AssociatedObject_PreviewMouseRightButtonDown;
        }

        protected override void Uninitialize()
        {
            if (AssociatedObject != null)
                AssociatedObject.PreviewMouseRightButtonDown -= AssociatedObject_PreviewMouseRightButtonDown;

            base.Uninitialize();
        }

        private void AssociatedObject_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button button = AssociatedObject;
            // Buttons without a context menu are left alone. The event is never marked handled, so
            // routing continues after the menu opens.
            if (button.ContextMenu == null)
                return;
            button.ContextMenu.IsOpen = true;
            button.ContextMenu.PlacementTarget = button;
        }
    }
}
