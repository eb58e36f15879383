/*
 * Hides a password box's reveal toggle until the user starts typing a new password. When the box
 * loads, the toggle found by name in its template is collapsed. On the first keyboard focus, the
 * existing password is cleared and the toggle is shown, so only freshly typed text can be
 * revealed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior;

public class PasswordBoxRevealOnlyNewPassword : Behavior<PasswordBox>
{
	private const string RevealPasswordToggleButtonName = "RevealPasswordToggleButton";


	/// <summary>
	/// Stays true after the first focus, so later focus changes neither clear the password again
	/// nor touch the toggle.
	/// </summary>
	private bool ShowingNewPassword { get; set; }


	protected override void OnAttached()
	{
		base.OnAttached();
		ShowingNewPassword = false;
		this.AssociatedObject.Loaded += PasswordBoxLoaded;
		this.AssociatedObject.GotKeyboardFocus += PasswordBoxGotKeyboardFocus;
	}

	protected override void OnDetaching()
	{
		this.AssociatedObject.Loaded -= PasswordBoxLoaded;
		this.AssociatedObject.GotKeyboardFocus -= PasswordBoxGotKeyboardFocus;
		base.OnDetaching();
	}

	private void SetReavealControlVisibility(Visibility visibility)
	{
		// Quietly does nothing when the template has no element with this name or that element is
		// not a `ToggleButton`.
		if (AssociatedObject.Template.FindName(RevealPasswordToggleButtonName, this.AssociatedObject) is not ToggleButton ctrl)
			return;

		ctrl.Visibility = visibility;
	}

	private void PasswordBoxGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
	{
		if (this.ShowingNewPassword)
			return;

		this.ShowingNewPassword = true;
		this.AssociatedObject.Password = string.Empty;
		SetReavealControlVisibility(Visibility.Visible);
	}

	private void PasswordBoxLoaded(object sender, RoutedEventArgs e)
	{
		SetReavealControlVisibility(Visibility.Collapsed);
	}
}
