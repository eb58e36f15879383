/*
 * Turns gamepad directions into simulated arrow-key presses, so keyboard focus moves through the
 * UI. The constructor turns the gamepad service's AllowFocusControl on, then copies later changes
 * of that property into a local flag through PropertyChanged. A navigation wrapper over the
 * joystick is bound to the current dispatcher and uses a raise period of 250 ms. Each of its
 * direction events maps to a key, which is pressed only while focus control is allowed. Dispose
 * detaches every handler and disposes the wrapper.
 */
using System;

using Catel.Services;

using TelreRex.Client.SDK.GamePad;
using TelreRex.UICommon.Helpers;

using System.Windows.Input;
using System.Windows.Threading;

namespace TelreRex.Client.GamePad;

internal class GamePadFocusController : IDisposable
{
	private readonly GamePadNavigationWrapper _gamePadNavigation;
	/// <summary>
	/// Starts true and is pushed into the service in the constructor, so focus control stays on
	/// until something sets AllowFocusControl to false.
	/// </summary>
	private bool _allowFocusControl = true;

	public GamePadFocusController(IGamePadService gamePadService, IDispatcherProviderService dispatcherProvider, IJoystick joystick)
	{
		if (joystick == null)
			throw new ArgumentNullException(nameof(joystick));
		GamePadService = gamePadService ?? throw new ArgumentNullException(nameof(gamePadService));
		DispatcherProvider = dispatcherProvider ?? throw new ArgumentNullException(nameof(dispatcherProvider));
		GamePadService.AllowFocusControl = _allowFocusControl;
		GamePadService.PropertyChanged += GamePadService_PropertyChanged;

		// The cast needs GetCurrentDispatcher to return a WPF Dispatcher; any other non-null
		// object makes this line throw InvalidCastException.
		_gamePadNavigation = new GamePadNavigationWrapper(joystick, (Dispatcher)DispatcherProvider.GetCurrentDispatcher())
		                     {
			                     RaisePeriod = TimeSpan.FromMilliseconds(250),
		                     };
		_gamePadNavigation.NavigateToDown += OnNavigateToDown;
		_gamePadNavigation.NavigateToLeft += OnNavigateToLeft;
		_gamePadNavigation.NavigateToRight += OnNavigateToRight;
		_gamePadNavigation.NavigateToUp += OnNavigateToUp;
	}

	private IGamePadService GamePadService { get; }

	public IDispatcherProviderService DispatcherProvider { get; }

	public void Dispose()
	{
		GamePadService.PropertyChanged -= GamePadService_PropertyChanged;
		_gamePadNavigation.NavigateToDown -= OnNavigateToDown;
		_gamePadNavigation.NavigateToLeft -= OnNavigateToLeft;
		_gamePadNavigation.NavigateToRight -= OnNavigateToRight;
		_gamePadNavigation.NavigateToUp -= OnNavigateToUp;
		_gamePadNavigation.Dispose();
	}

	private void OnNavigateToUp(object sender, EventArgs e)
	{
		FocusNavigation(FocusNavigationDirection.Up);
	}

	private void OnNavigateToRight(object sender, EventArgs e)
	{
		FocusNavigation(FocusNavigationDirection.Right);
	}

	private void OnNavigateToLeft(object sender, EventArgs e)
	{
		FocusNavigation(FocusNavigationDirection.Left);
	}

	private void OnNavigateToDown(object sender, EventArgs e)
	{
		FocusNavigation(FocusNavigationDirection.Down);
	}

	private void GamePadService_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e.PropertyName == nameof(IGamePadService.AllowFocusControl))
		{
			_allowFocusControl = GamePadService.AllowFocusControl;
		}
	}

	private void FocusNavigation(FocusNavigationDirection direction)
	{
		// The flag is checked on each event instead of unsubscribing, so a change to
		// AllowFocusControl takes effect on the next navigation event.
		if (!_allowFocusControl)
			return;
		var key = GetKey(direction);
		if (key.HasValue)
		{
			KeySimulator.PressKey(key.Value);
		}
	}
	/// <summary>
	/// Only Up, Down, Left and Right are requested here. Next maps to Tab, while Previous, First
	/// and Last give null so no key is pressed. An undefined enum value throws.
	/// </summary>
	private static Key? GetKey(FocusNavigationDirection direction)
	{
		switch (direction)
		{
			case FocusNavigationDirection.Next:
				return Key.Tab;
			case FocusNavigationDirection.Previous:
				return null;
			case FocusNavigationDirection.First:
				return null;
			case FocusNavigationDirection.Last:
				return null;
			case FocusNavigationDirection.Left:
				return Key.Left;
			case FocusNavigationDirection.Right:
				return Key.Right;
			case FocusNavigationDirection.Up:
				return Key.Up;
			case FocusNavigationDirection.Down:
				return Key.Down;
			default:
				throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
		}
	}
}
