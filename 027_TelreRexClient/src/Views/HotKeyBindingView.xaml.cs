/*
 * Code-behind for a single hotkey entry box. It exposes a display name, an extra input control and
 * a hotkey input provider as bindable properties, and it manages focus of the inner TextBox. Typed
 * characters are always swallowed. The box gives up focus when a reset key is pressed, when the
 * mouse leaves it while focused, or when its text changes while focused.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Catel.Windows.Controls;
using TelreRex.Client.Models;
using TelreRex.Client.Services;
using UserControl = Catel.Windows.Controls.UserControl;

namespace TelreRex.Client.Views
{
	/// <summary>
	/// Interaction logic for HotKeyBindingView.xaml
	/// </summary>
	public partial class HotKeyBindingView : UserControl
	{
		public static readonly System.Windows.DependencyProperty LocalizedNameProperty =
			System.Windows.DependencyProperty.Register(nameof(LocalizedName), typeof(string),
				typeof(HotKeyBindingView),
				new System.Windows.FrameworkPropertyMetadata("$unknown"));
		
		public static readonly System.Windows.DependencyProperty AdditionalInputControlProperty =
			System.Windows.DependencyProperty.Register(nameof(AdditionalInputControl), typeof(object),
				typeof(HotKeyBindingView),
				new System.Windows.FrameworkPropertyMetadata());
		
		public static readonly System.Windows.DependencyProperty HotKeyInputProviderProperty =
			System.Windows.DependencyProperty.Register(nameof(HotKeyInputProvider), typeof(IHotKeysInputProvider), typeof(HotKeyBindingView),
				new System.Windows.PropertyMetadata());

		public string LocalizedName
		{
			get => (string)GetValue(LocalizedNameProperty);
			set => SetValue(LocalizedNameProperty, value);
		}

		public object AdditionalInputControl
		{
			get => GetValue(AdditionalInputControlProperty);
			set => SetValue(AdditionalInputControlProperty, value);
		}

		public System.Collections.Generic.IEnumerable<System.Windows.Input.Key> KeysForResetHotKey { get; }

		public HotKeyBindingView()
		{
			// Pressing any of these keys in the box drops focus. The list is assigned before
			// InitializeComponent, so it is already set when the markup loads.
			KeysForResetHotKey =
			[
				Key.Escape, Key.Tab, Key.Space, Key.Left, Key.Right, Key.Up, Key.Down, Key.Home, Key.End,
				Key.PageUp, Key.PageDown, Key.Back, Key.Return
			];
			
			InitializeComponent();
		}

		public IHotKeysInputProvider HotKeyInputProvider
		{
			get => (IHotKeysInputProvider)GetValue(HotKeyInputProviderProperty);
			set => SetValue(HotKeyInputProviderProperty, value);
		}

		private void HotKeyBox_OnPreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
		{
			// Marking every text composition as handled keeps typed characters out of the box, so
			// its text can only change by other means.
			e.Handled = true;
		}

		private void TextBox_OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (KeysForResetHotKey.Contains(e.Key))
			{
				UnFocusTextBox();
			}
		}

		private void UnFocusTextBox()
		{
			// Logical focus in the box's focus scope is cleared first, then keyboard focus.
			// Clearing only keyboard focus would leave the scope still recording the box as its
			// focused element.
			System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(TextBox), null);
			Keyboard.ClearFocus();
		}

		private void TextBox_OnMouseLeave(object sender, MouseEventArgs e)
		{
			if (TextBox.IsFocused)
			{
				UnFocusTextBox();
			}
		}

		private void TextBox_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			// Because of the focus check, a text change made while the box is not focused leaves
			// focus alone.
			if (TextBox.IsFocused)
			{
				UnFocusTextBox();
			}
		}
	}
}
