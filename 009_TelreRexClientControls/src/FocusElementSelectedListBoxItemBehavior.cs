/*
 * A ListBox behavior that sets DataContextFocusedItem after every key press in the list and every
 * joystick button press. It publishes the DataContext of the keyboard-focused element, but only
 * while the list's selected item has a realized ListBoxItem; otherwise it publishes null. Joystick
 * is typed as object and cast to IJoystick. Its ButtonPressed subscription follows property
 * changes and is removed in Uninitialize.
 */
using Catel.Windows.Interactivity;
using TelreRex.Client.SDK.GamePad;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelreRex.Client.Controls
{
    public class FocusElementSelectedListBoxItemBehavior : BehaviorBase<ListBox>
    {
        /// <summary>
        /// Keeps the associated list so Uninitialize can unhook the same instance it hooked.
        /// </summary>
        private ListBox _listBox;

        public object DataContextFocusedItem
        {
            get => GetValue(DataContextFocusedItemProperty);
            set => SetValue(DataContextFocusedItemProperty, value);
        }

        public static readonly DependencyProperty DataContextFocusedItemProperty =
            DependencyProperty.Register(nameof(DataContextFocusedItem), typeof(object), typeof(FocusElementSelectedListBoxItemBehavior));

        public object Joystick
        {
            get => GetValue(JoystickProperty);
            set => SetValue(JoystickProperty, value);
        }

        public static readonly DependencyProperty JoystickProperty =
            DependencyProperty.Register(nameof(Joystick), typeof(object), typeof(FocusElementSelectedListBoxItemBehavior));

        /// <summary>
        /// Keyboard handling is attached only when the behavior actually has a list.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            if (AssociatedObject is not null)
            {
                _listBox = AssociatedObject;
                _listBox.PreviewKeyDown += OnPreviewKeyDown;
            }
        }

        /// <summary>
        /// The joystick handler is removed only when a list was attached, and it is detached from
        /// whichever joystick is current.
        /// </summary>
        protected override void Uninitialize()
        {
            if (_listBox is not null)
            {
                _listBox.PreviewKeyDown -= OnPreviewKeyDown;

                if (Joystick is not null)
                {
                    ((IJoystick)Joystick).ButtonPressed -= FocusElementSelectedListBoxItemBehavior_ButtonPressed;
                }
            }

            base.Uninitialize();
        }

        private void FocusElementSelectedListBoxItemBehavior_ButtonPressed(object sender, int e)
        {
            // Invoke blocks the joystick's calling thread until the update has run on the UI
            // thread.
            System.Windows.Application.Current.Dispatcher.Invoke(UpdateDataContextFocusedItem);
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown tunnels before the list handles the key. The published value
            // therefore reflects focus and selection as they were before any navigation caused by
            // this key.
            if (sender != _listBox)
                return;

            UpdateDataContextFocusedItem();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The property is matched by name. Any non-null Joystick value must implement
            // IJoystick, or the cast throws.
            if (e.Property.Name == nameof(Joystick))
            {
                // Subscribes to the newly assigned joystick and unsubscribes from the previous
                // one.
                if (e.NewValue is not null)
                {
                    ((IJoystick)e.NewValue).ButtonPressed += FocusElementSelectedListBoxItemBehavior_ButtonPressed;
                }
                if (e.OldValue is not null)
                {
                    ((IJoystick)e.OldValue).ButtonPressed -= FocusElementSelectedListBoxItemBehavior_ButtonPressed;
                }
            }
        }

        private void UpdateDataContextFocusedItem()
        {
            // Returns null when nothing is selected or the selected item's container has not been
            // generated, for example when it has been virtualized away.
            ListBoxItem selectedContainer = _listBox.ItemContainerGenerator.ContainerFromItem(_listBox.SelectedItem) as ListBoxItem;

            FrameworkElement editingElement = Keyboard.FocusedElement as FrameworkElement;

            // Only requires that both the focused element and the container are non-null. It does
            // not check that the focused element lies inside the selected container.
            DataContextFocusedItem = editingElement is not null && selectedContainer is not null ? editingElement.DataContext : null;
        }


    }
}
