/*
 * Turns a button's left mouse press and release into two separate commands. Each command receives
 * the button as its parameter. `IsPressed` pairs the events: a press runs `Pressed` once, and the
 * first later mouse-up or mouse-leave runs `Released` once. For example, if the user presses,
 * leaves and then releases, `Pressed` runs on the press, `Released` runs on the leave, and the
 * mouse-up is ignored.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior;

public class PressReleaseButtonBehavior : Behavior<ButtonBase>
{
	public ICommand Pressed
	{
		get => (ICommand)this.GetValue(PressedProperty);
		set => this.SetValue(PressedProperty, value);
	}

	public ICommand Released
	{
		get => (ICommand)this.GetValue(ReleasedProperty);
		set => this.SetValue(ReleasedProperty, value);
	}


	private bool IsPressed { get; set; }


	public static readonly DependencyProperty PressedProperty =
		DependencyProperty.Register("Pressed", typeof(ICommand), typeof(PressReleaseButtonBehavior));

	public static readonly DependencyProperty ReleasedProperty =
		DependencyProperty.Register("Released", typeof(ICommand), typeof(PressReleaseButtonBehavior));


	protected override void OnAttached()
	{
		base.OnAttached();
		if (this.AssociatedObject != null)
		{
			// Preview (tunnelling) events reach this behavior before the button handles the click
			// itself, so the press is still seen even if the button marks the bubbling event
			// handled.
			this.AssociatedObject.PreviewMouseLeftButtonDown += MouseDown;
			this.AssociatedObject.PreviewMouseLeftButtonUp += MouseUp;
			this.AssociatedObject.MouseLeave += MouseLeave;
		}
	}

	protected override void OnDetaching()
	{
		if (this.AssociatedObject != null)
		{
			this.AssociatedObject.PreviewMouseLeftButtonDown -= MouseDown;
			this.AssociatedObject.PreviewMouseLeftButtonUp -= MouseUp;
			this.AssociatedObject.MouseLeave -= MouseLeave;
		}

		base.OnDetaching();
	}

	private void MouseLeave(object sender, MouseEventArgs args)
	{
		// Leaving the button counts as a release, so a press that moves off the button still gets
		// its matching `Released`.
		if (!IsPressed)
			return;

		this.IsPressed = false;

		if (this.Released != null && this.Released.CanExecute(this.AssociatedObject))
		{
			this.Released.Execute(this.AssociatedObject);
		}
	}

	private void MouseUp(object sender, MouseButtonEventArgs args)
	{
		if (!IsPressed)
			return;

		// The flag is cleared even when `CanExecute` is false, so a refused command cannot leave
		// the behavior stuck in the pressed state.
		this.IsPressed = false;

		if (this.Released != null && this.Released.CanExecute(this.AssociatedObject))
		{
			this.Released.Execute(this.AssociatedObject);
		}
	}

	private void MouseDown(object sender, MouseButtonEventArgs args)
	{
		if (this.IsPressed)
			return;

		this.IsPressed = true;

		if (this.Pressed != null && this.Pressed.CanExecute(this.AssociatedObject))
		{
			this.Pressed.Execute(this.AssociatedObject);
		}
	}
}
