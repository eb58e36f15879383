/*
 * Routes hot-key names from any number of input providers to application commands. Each name a
 * provider reports as pressed or released is looked up in the hot-keys map service. Every matching
 * binding is then raised again as a HotKeyEventArgs event through the dispatcher service.
 * IsHotKeysEnabled is checked when each key arrives, and providers stay subscribed while it is
 * off, so enabling it again resumes at once.
 */
using System;
using System.Collections.Generic;

using Catel.Services;

using Microsoft.Extensions.Logging;

using TelreRex.Client.Models;

using TelreRex.Logging;

namespace TelreRex.Client.HotKey;

internal class HotKeysManager : IHotKeysManager, IHotKeysCommandsProvider, IDisposable
{
	private readonly ILogger _logger;
	private readonly List<IHotKeysInputProvider> _inputProviders = new();
	private bool _isHotKeysEnabled = true;

	public HotKeysManager(IHotKeysMapService hotKeysMapService, ILoggerFactory loggerFactory, IDispatcherService dispatcherService)
	{
		if (loggerFactory == null)
			throw new ArgumentNullException(nameof(loggerFactory));
		HotKeysMapService = hotKeysMapService ?? throw new ArgumentNullException(nameof(hotKeysMapService));
		DispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));

		_logger = loggerFactory.CreateLogger("HotKeys");
	}

	public event EventHandler<HotKeyEventArgs> HotKeyPressed;
	public event EventHandler<HotKeyEventArgs> HotKeyReleased;

	public bool IsHotKeysEnabled
	{
		get => _isHotKeysEnabled;
		set
		{
			// Logs only on a real change, so setting the same value again writes nothing.
			if (_isHotKeysEnabled == value)
				return;
			_isHotKeysEnabled = value;
			_logger.Info(_isHotKeysEnabled ? "Hot keys enabled" : "Hot keys disabled");
		}
	}

	private IHotKeysMapService HotKeysMapService { get; }

	private IDispatcherService DispatcherService { get; }

	public void AddProvider(IHotKeysInputProvider hotKeysInputProvider)
	{
		// Duplicates are not rejected. Adding a provider twice subscribes it twice, so each of its
		// keys is raised twice; each RemoveProvider call undoes one addition.
		_inputProviders.Add(hotKeysInputProvider);
		Subscribe(hotKeysInputProvider);
		_logger.Info($"Hot keys provider added {hotKeysInputProvider}");
	}

	public void RemoveProvider(IHotKeysInputProvider hotKeysInputProvider)
	{
		_inputProviders.Remove(hotKeysInputProvider);
		Unsubscribe(hotKeysInputProvider);
		_logger.Info($"Hot keys provider removed {hotKeysInputProvider}");
	}

	public void RaiseHotKeyPressed(HotKeyBinding hotKeyBinding)
	{
		var eventArgs = new HotKeyEventArgs(hotKeyBinding);

		// Handlers are read when the dispatched delegate runs, not here, so a handler attached in
		// the meantime still receives the event.
		DispatcherService.BeginInvokeIfRequired(() => HotKeyPressed?.Invoke(this, eventArgs));
	}

	public void RaiseHotKeyReleased(HotKeyBinding hotKeyBinding)
	{
		var eventArgs = new HotKeyEventArgs(hotKeyBinding);

		DispatcherService.BeginInvokeIfRequired(() => HotKeyReleased?.Invoke(this, eventArgs));
	}

	public void SetDefaultKeys()
	{
		HotKeysMapService.SetDefaultKeys();
	}

	private void Subscribe(IHotKeysInputProvider hotKeysInputProvider)
	{
		hotKeysInputProvider.HotKeyPressed += Provider_HotKeyPressed;
		hotKeysInputProvider.HotKeyReleased += Provider_HotKeyReleased;
	}

	private void Unsubscribe(IHotKeysInputProvider hotKeysInputProvider)
	{
		hotKeysInputProvider.HotKeyPressed -= Provider_HotKeyPressed;
		hotKeysInputProvider.HotKeyReleased -= Provider_HotKeyReleased;
	}

	private void Provider_HotKeyReleased(object sender, string hotKey)
	{
		_logger.Info($"Hot key released {hotKey} from {sender}");

		if (!IsHotKeysEnabled)
		{
			_logger.Info("Hot keys are disabled");
			return;
		}

		// One key may map to several bindings. Each is raised separately, in the order the map
		// service returns them, and an empty result raises nothing.
		var bindings = HotKeysMapService.FindBindings(hotKey);
		_logger.Info($"Bindings count {bindings.Count} executing...");
		foreach (var binding in bindings)
		{
			_logger.Info($"Execute {binding.CommandName} released");
			RaiseHotKeyReleased(binding);
		}
	}

	private void Provider_HotKeyPressed(object sender, string hotKey)
	{
		_logger.Info($"Hot key pressed {hotKey} from {sender}");

		if (!IsHotKeysEnabled)
		{
			_logger.Info("Hot keys are disabled");
			return;
		}
		var bindings = HotKeysMapService.FindBindings(hotKey);
		_logger.Info($"Bindings count {bindings.Count} executing...");
		foreach (var binding in bindings)
		{
			_logger.Info($"Execute {binding.CommandName} pressed");
			RaiseHotKeyPressed(binding);
		}
	}

	/// <inheritdoc />
	public void Dispose()
	{
		// The list is copied and cleared first, so unsubscribing works from a snapshot and the
		// manager holds no providers even if unsubscribing fails partway.
		var inputProviders = _inputProviders.ToArray();
		_inputProviders.Clear();
		foreach (var provider in inputProviders)
		{
			Unsubscribe(provider);
		}
	}
}
