/*
 * Manages the network settings page for one video server. Initialization asks the descriptor for a
 * settings model and wraps its four network adapters and two integration adapters in child view
 * models. It also subscribes to the model adapters and to the server's live ethernet adapter
 * states, so that connection flags and statistic visibility stay current. When any one adapter is
 * validated, rules covering all four adapters run together and the other three are then
 * revalidated. Applying saves the model with a timeout tied to the view model's lifetime; the
 * reboot variant also notifies the connection observer and restarts the server. A refresh, whether
 * from the command or from the descriptor's Restarted event, tears down every subscription and
 * child, rebuilds them from a new model and disposes the old one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Catel;
using Catel.Data;
using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.ConfiguratorCore.Services;

namespace TelreRex.Configurator.ViewModels
{
	/// <summary>
	/// Every refresh replaces the child view models, Model and Statistic with new instances.
	/// Bindings must therefore follow property change notifications rather than keep the first
	/// instances.
	/// </summary>
	public class VideoServerNetworkSettingsViewModel : ViewModelBase, ISettingsViewModel
	{
		/// <summary>
		/// Supplies each new settings model, the server whose ethernet states are watched, the port
		/// checkers and the Restart call. Its Restarted event is subscribed in the constructor and
		/// unsubscribed in CloseAsync.
		/// </summary>
		private readonly VideoServerNetworkSettingsDescriptor _settingsDescriptor;
		/// <summary>
		/// Unlike the other dependencies this one may be null, and the reboot command calls it with
		/// a null-conditional.
		/// </summary>
		private readonly IVideoServerConnectionPointChangingObserver _connectionPointChangingObserver;
		private readonly IViewModelFactory _viewModelFactory;
		private readonly ITraceSystem _traceSystem;
		/// <summary>
		/// Linked into every save and into the post-save delay, so closing the view model aborts
		/// work that is still pending. It is cancelled and then disposed in CloseAsync.
		/// </summary>
		private readonly CancellationTokenSource _lifetime;

		/// <summary>
		/// These Catel registrations back the public properties below. Most setters are private, so
		/// only this class assigns them, chiefly in Init.
		/// </summary>
		public static readonly PropertyData PrimaryAdapterProperty = RegisterProperty<VideoServerNetworkSettingsViewModel, VideoServerNetworkAdapterSettingsViewModel>(x => x.PrimaryAdapter);
		public static readonly PropertyData CamerasFirstAdapterProperty = RegisterProperty<VideoServerNetworkSettingsViewModel, VideoServerNetworkAdapterSettingsViewModel>(x => x.CamerasFirstAdapter);
		public static readonly PropertyData CamerasSecondAdapterProperty = RegisterProperty<VideoServerNetworkSettingsViewModel, VideoServerNetworkAdapterSettingsViewModel>(x => x.CamerasSecondAdapter);
		public static readonly PropertyData ClientsSecondAdapterProperty = RegisterProperty<VideoServerNetworkSettingsViewModel, VideoServerNetworkAdapterSettingsViewModel>(x => x.ClientsSecondAdapter);
		public static readonly PropertyData StatisticProperty = RegisterProperty<VideoServerNetworkSettingsViewModel, VideoServerNetworkStatistic>(x => x.Statistic);
		/// <summary>
		/// Catel treats this as the model, so each ViewModelToModel property below is mapped to the
		/// model property of the same name. It is null until InitializeAsync runs Init.
		/// </summary>
		public static readonly PropertyData ModelProperty = RegisterProperty<VideoServerNetworkSettingsViewModel, INetworkSettings>(x => x.Model);
		public static readonly PropertyData IsPrimaryAdapterStatisticVisibleProperty = RegisterProperty<VideoServerNetworkSettingsViewModel, bool>(x => x.IsPrimaryAdapterStatisticVisible);
		public static readonly PropertyData IsCamerasFirstAdapterStatisticVisibleProperty = RegisterProperty<VideoServerNetworkSettingsViewModel, bool>(x => x.IsCamerasFirstAdapterStatisticVisible);
		public static readonly PropertyData IsCamerasSecondAdapterStatisticVisibleProperty = RegisterProperty<VideoServerNetworkSettingsViewModel, bool>(x => x.IsCamerasSecondAdapterStatisticVisible);
		public static readonly PropertyData IsClientsSecondAdapterStatisticVisibleProperty = RegisterProperty<VideoServerNetworkSettingsViewModel, bool>(x => x.IsClientsSecondAdapterStatisticVisible);
		public static readonly PropertyData NoNetProperty = RegisterProperty<VideoServerNetworkSettingsViewModel, bool>(x => x.NoNet);
		public static readonly PropertyData IsRestartRequiredProperty = RegisterProperty<VideoServerNetworkSettingsViewModel, bool>(x => x.IsRestartRequired);
		public static readonly PropertyData HasUnsavedChangesProperty = RegisterProperty<VideoServerNetworkSettingsViewModel, bool>(x => x.HasUnsavedChanges);
		public static readonly PropertyData HasExternalChangesProperty = RegisterProperty<VideoServerNetworkSettingsViewModel, bool>(x => x.HasExternalChanges);
		public static readonly PropertyData NeedAnimateWarningsProperty = RegisterProperty<VideoServerNetworkSettingsViewModel, bool>(x => x.NeedAnimateWarnings);
		public static readonly PropertyData PrimaryIntegrationAdapterProperty = RegisterProperty<VideoServerNetworkSettingsViewModel, VideoServerIntegrationSettingsViewModel>(x => x.PrimaryIntegrationAdapter);
		public static readonly PropertyData ClientsSecondIntegrationAdapterProperty = RegisterProperty<VideoServerNetworkSettingsViewModel, VideoServerIntegrationSettingsViewModel>(x => x.ClientsSecondIntegrationAdapter);
		public static readonly PropertyData CommonIviUserNameSettingProperty = RegisterProperty<VideoServerNetworkSettingsViewModel, CommonIviUserNameSettingViewModel>(x => x.CommonIviUserNameSetting);

		/// <summary>
		/// Wraps Model.PrimaryAdapter; its connection flags come from the server's ethernet adapter
		/// status at index 0.
		/// </summary>
		public VideoServerNetworkAdapterSettingsViewModel PrimaryAdapter
		{
			get { return GetValue<VideoServerNetworkAdapterSettingsViewModel>(PrimaryAdapterProperty); }
			private set { SetValue(PrimaryAdapterProperty, value); }
		}

		/// <summary>
		/// Wraps Model.CameraFirstAdapter; its connection flags come from ethernet adapter status
		/// index 1.
		/// </summary>
		public VideoServerNetworkAdapterSettingsViewModel CamerasFirstAdapter
		{
			get { return GetValue<VideoServerNetworkAdapterSettingsViewModel>(CamerasFirstAdapterProperty); }
			private set { SetValue(CamerasFirstAdapterProperty, value); }
		}

		/// <summary>
		/// Wraps Model.CameraSecondAdapter; its connection flags come from ethernet adapter status
		/// index 2.
		/// </summary>
		public VideoServerNetworkAdapterSettingsViewModel CamerasSecondAdapter
		{
			get { return GetValue<VideoServerNetworkAdapterSettingsViewModel>(CamerasSecondAdapterProperty); }
			private set { SetValue(CamerasSecondAdapterProperty, value); }
		}

		/// <summary>
		/// Wraps Model.ClientsSecondAdapter; its connection flags come from ethernet adapter status
		/// index 3.
		/// </summary>
		public VideoServerNetworkAdapterSettingsViewModel ClientsSecondAdapter
		{
			get { return GetValue<VideoServerNetworkAdapterSettingsViewModel>(ClientsSecondAdapterProperty); }
			private set { SetValue(ClientsSecondAdapterProperty, value); }
		}

		/// <summary>
		/// Copied from Model.Statistic on each Init, so a refresh points it at the new model's
		/// statistic.
		/// </summary>
		public VideoServerNetworkStatistic Statistic
		{
			get { return GetValue<VideoServerNetworkStatistic>(StatisticProperty); }
			private set { SetValue(StatisticProperty, value); }
		}

		[Model(SupportIEditableObject = false)]
		public INetworkSettings Model
		{
			get { return GetValue<INetworkSettings>(ModelProperty); }
			private set { SetValue(ModelProperty, value); }
		}

		/// <summary>
		/// Recomputed by UpdateStatisticVisibility; the same rule applies to the three flags below,
		/// each for its own adapter.
		/// </summary>
		public bool IsPrimaryAdapterStatisticVisible
		{
			get { return GetValue<bool>(IsPrimaryAdapterStatisticVisibleProperty); }
			private set { SetValue(IsPrimaryAdapterStatisticVisibleProperty, value); }
		}

		public bool IsCamerasFirstAdapterStatisticVisible
		{
			get { return GetValue<bool>(IsCamerasFirstAdapterStatisticVisibleProperty); }
			private set { SetValue(IsCamerasFirstAdapterStatisticVisibleProperty, value); }
		}

		public bool IsCamerasSecondAdapterStatisticVisible
		{
			get { return GetValue<bool>(IsCamerasSecondAdapterStatisticVisibleProperty); }
			private set { SetValue(IsCamerasSecondAdapterStatisticVisibleProperty, value); }
		}

		public bool IsClientsSecondAdapterStatisticVisible
		{
			get { return GetValue<bool>(IsClientsSecondAdapterStatisticVisibleProperty); }
			private set { SetValue(IsClientsSecondAdapterStatisticVisibleProperty, value); }
		}

		/// <summary>
		/// This property has no setter of its own; its value comes through Catel's mapping to the
		/// model property with the same name.
		/// </summary>
		[ViewModelToModel]
		public bool NoNet => GetValue<bool>(NoNetProperty);

		/// <summary>
		/// Read from the model only, and used in the can-execute checks of both apply commands to
		/// choose between them.
		/// </summary>
		[ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
		public bool IsRestartRequired => GetValue<bool>(IsRestartRequiredProperty);

		/// <summary>
		/// A change to this property re-raises can-execute on both apply commands (see
		/// OnModelPropertyChanged).
		/// </summary>
		[ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
		public bool HasUnsavedChanges => GetValue<bool>(HasUnsavedChangesProperty);

		/// <summary>
		/// The only condition for RefreshSettingsCommand.
		/// </summary>
		[ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
		public bool HasExternalChanges => GetValue<bool>(HasExternalChangesProperty);

		public bool NeedAnimateWarnings
		{
			get { return GetValue<bool>(NeedAnimateWarningsProperty); }
			private set { SetValue(NeedAnimateWarningsProperty, value); }
		}

		/// <summary>
		/// This and the clients-second integration adapter are both built with the shared
		/// CommonIviUserNameSetting and are registered as children in Init.
		/// </summary>
		public VideoServerIntegrationSettingsViewModel PrimaryIntegrationAdapter
		{
			get { return GetValue<VideoServerIntegrationSettingsViewModel>(PrimaryIntegrationAdapterProperty); }
			private set { SetValue(PrimaryIntegrationAdapterProperty, value); }
		}

		public VideoServerIntegrationSettingsViewModel ClientsSecondIntegrationAdapter
		{
			get { return GetValue<VideoServerIntegrationSettingsViewModel>(ClientsSecondIntegrationAdapterProperty); }
			private set { SetValue(ClientsSecondIntegrationAdapterProperty, value); }
		}

		/// <summary>
		/// Passed to both integration adapter view models, so they work on one shared user-name
		/// setting. Unlike its neighbours, it has a public setter.
		/// </summary>
		public CommonIviUserNameSettingViewModel CommonIviUserNameSetting
		{
			get { return GetValue<CommonIviUserNameSettingViewModel>(CommonIviUserNameSettingProperty); }
			set { SetValue(CommonIviUserNameSettingProperty, value); }
		}

		public Command ApplySettingsCommand { get; }

		public Command ApplySettingsAndRebootCommand { get; }

		public Command RefreshSettingsCommand { get; }

		/// <summary>
		/// Shows save failures as snackbar text; it is disposed in CloseAsync.
		/// </summary>
		public SnackbarMessageQueue MessageQueue { get; }

		#region Constructors

		/// <summary>
		/// Only wires dependencies and commands. The model and child view models do not exist until
		/// InitializeAsync calls Init.
		/// </summary>
		public VideoServerNetworkSettingsViewModel(VideoServerNetworkSettingsDescriptor settingsDescriptor, IVideoServerConnectionPointChangingObserver connectionPointChangingObserver,
			IViewModelFactory viewModelFactory, ITraceSystem traceSystem)
		{
			_settingsDescriptor = settingsDescriptor ?? throw new ArgumentNullException(nameof(settingsDescriptor));
			_connectionPointChangingObserver = connectionPointChangingObserver;
			_viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
			_traceSystem = traceSystem ?? throw new ArgumentNullException(nameof(traceSystem));
			_settingsDescriptor.Restarted += OnSettingsDescriptorRestarted;

			_lifetime = new CancellationTokenSource();
			MessageQueue = new SnackbarMessageQueue();
			// Apply and apply-and-reboot exclude each other through IsRestartRequired, so at most
			// one of them can execute at a time, and neither can while validation errors exist.
			ApplySettingsCommand = new Command(ExecuteApplySettingsCommand, () => HasUnsavedChanges && !IsRestartRequired && !HasErrors);
			ApplySettingsAndRebootCommand = new Command(ExecuteApplySettingsAndRebootCommand, () => HasUnsavedChanges && IsRestartRequired && !HasErrors);
			RefreshSettingsCommand = new Command(ExecuteRefreshSetting, () => HasExternalChanges);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Each token pairs a subscribe lambda with an unsubscribe lambda for one object.
		/// UnregisterChildViewModels disposes and clears the list before each rebuild, so old
		/// objects keep no handlers from this view model.
		/// </summary>
		private readonly List<IDisposable> _propertyChangedNotifications = new List<IDisposable>();

		/// <summary>
		/// Order matters here. The model must exist before subscriptions and child view models are
		/// created from its adapters. The children must exist before FillEthernetAdaptersFlags and
		/// UpdateStatisticVisibility write to them. Validation hooks and child registration come
		/// last.
		/// </summary>
		private void Init()
		{
			Model = _settingsDescriptor.Create();
			Statistic = Model.Statistic;
			
			// Subscribes to every reported ethernet status, however many there are, although only
			// the first four feed adapter flags.
			foreach (EthernetAdapterStatus adapter in _settingsDescriptor.Server.EthernetAdaptersStates.EthernetAdapters)
			{
				_propertyChangedNotifications.Add(new DisposableToken<EthernetAdapterStatus>(adapter,
					token => token.Instance.PropertyChanged += EthernetAdapterStatisticOnPropertyChanged,
					token => token.Instance.PropertyChanged -= EthernetAdapterStatisticOnPropertyChanged));
			}

			// Changes to the model adapters matter only for IsEnabled and IsDHCPEnabled;
			// AdapterOnPropertyChanged filters by property name.
			_propertyChangedNotifications.Add(new DisposableToken<VideoServerNetworkAdapterSettings>(Model.PrimaryAdapter,
				token => token.Instance.PropertyChanged += AdapterOnPropertyChanged,
				token => token.Instance.PropertyChanged -= AdapterOnPropertyChanged));

			_propertyChangedNotifications.Add(new DisposableToken<VideoServerNetworkAdapterSettings>(Model.CameraFirstAdapter,
				token => token.Instance.PropertyChanged += AdapterOnPropertyChanged,
				token => token.Instance.PropertyChanged -= AdapterOnPropertyChanged));

			_propertyChangedNotifications.Add(new DisposableToken<VideoServerNetworkAdapterSettings>(Model.CameraSecondAdapter,
				token => token.Instance.PropertyChanged += AdapterOnPropertyChanged,
				token => token.Instance.PropertyChanged -= AdapterOnPropertyChanged));

			_propertyChangedNotifications.Add(new DisposableToken<VideoServerNetworkAdapterSettings>(Model.ClientsSecondAdapter,
				token => token.Instance.PropertyChanged += AdapterOnPropertyChanged,
				token => token.Instance.PropertyChanged -= AdapterOnPropertyChanged));

			PrimaryAdapter = _viewModelFactory.CreateViewModel<VideoServerNetworkAdapterSettingsViewModel>(new VideoServerNetworkAdapterSettingsViewModel.ConstructorArgs(Model.PrimaryAdapter, false, Model));
			CamerasFirstAdapter = _viewModelFactory.CreateViewModel<VideoServerNetworkAdapterSettingsViewModel>(new VideoServerNetworkAdapterSettingsViewModel.ConstructorArgs(Model.CameraFirstAdapter, true));
			CamerasSecondAdapter = _viewModelFactory.CreateViewModel<VideoServerNetworkAdapterSettingsViewModel>(new VideoServerNetworkAdapterSettingsViewModel.ConstructorArgs(Model.CameraSecondAdapter, true));
			ClientsSecondAdapter = _viewModelFactory.CreateViewModel<VideoServerNetworkAdapterSettingsViewModel>(new VideoServerNetworkAdapterSettingsViewModel.ConstructorArgs(Model.ClientsSecondAdapter, true, Model));
			// Must be created before the integration adapters, because both of them receive it in
			// their constructor arguments.
			CommonIviUserNameSetting = _viewModelFactory.CreateViewModel<CommonIviUserNameSettingViewModel>(new CommonIviUserNameSettingViewModel.ConstructorArgs(Model.IntegrationCommonSettings));
			// Each integration adapter gets a port checker built from its SafeRegionPort as read
			// at this Init; a refresh creates new checkers.
			PrimaryIntegrationAdapter = _viewModelFactory.CreateViewModel<VideoServerIntegrationSettingsViewModel>(
				new VideoServerIntegrationSettingsViewModel.ConstructorArgs(Model.PrimaryIntegrationAdapter, _settingsDescriptor.CreateIviPortChecker(Model.PrimaryIntegrationAdapter.SafeRegionPort), CommonIviUserNameSetting));
			ClientsSecondIntegrationAdapter = _viewModelFactory.CreateViewModel<VideoServerIntegrationSettingsViewModel>(
				new VideoServerIntegrationSettingsViewModel.ConstructorArgs(Model.ClientsSecondIntegrationAdapter, _settingsDescriptor.CreateIviPortChecker(Model.ClientsSecondIntegrationAdapter.SafeRegionPort), CommonIviUserNameSetting));
			// Flags are filled first because the visibility rule reads IsDisconnected and
			// IsDHCPAddressReceiving from the child view models.
			FillEthernetAdaptersFlags();
			UpdateStatisticVisibility();
			((IRelationalViewModel)this).RegisterChildViewModel(PrimaryIntegrationAdapter);
			((IRelationalViewModel)this).RegisterChildViewModel(ClientsSecondIntegrationAdapter);
			((IValidatable)PrimaryAdapter).Validating += PrimaryAdapterOnValidating;
			((IValidatable)ClientsSecondAdapter).Validating += ClientsSecondAdapterOnValidating;
			((IValidatable)CamerasFirstAdapter).Validating += CamerasFirstAdapterOnValidating;
			((IValidatable)CamerasSecondAdapter).Validating += CamerasSecondAdapterOnValidating;
			((IRelationalViewModel)this).RegisterChildViewModel(PrimaryAdapter);
			((IRelationalViewModel)this).RegisterChildViewModel(CamerasFirstAdapter);
			((IRelationalViewModel)this).RegisterChildViewModel(CamerasSecondAdapter);
			((IRelationalViewModel)this).RegisterChildViewModel(ClientsSecondAdapter);
		}

		/// <summary>
		/// Reverses Init's subscriptions, validation hooks and child registrations. It neither
		/// disposes Model nor clears the adapter properties; callers dispose the old model
		/// themselves.
		/// </summary>
		private void UnregisterChildViewModels()
		{
			foreach (IDisposable token in _propertyChangedNotifications)
			{
				token.Dispose();
			}

			// Cleared so that the next Init starts with only its own tokens.
			_propertyChangedNotifications.Clear();
			((IRelationalViewModel)this).UnregisterChildViewModel(PrimaryIntegrationAdapter);
			((IRelationalViewModel)this).UnregisterChildViewModel(ClientsSecondIntegrationAdapter);
			((IValidatable)PrimaryAdapter).Validating -= PrimaryAdapterOnValidating;
			((IValidatable)ClientsSecondAdapter).Validating -= ClientsSecondAdapterOnValidating;
			((IValidatable)CamerasFirstAdapter).Validating -= CamerasFirstAdapterOnValidating;
			((IValidatable)CamerasSecondAdapter).Validating -= CamerasSecondAdapterOnValidating;
			((IRelationalViewModel)this).UnregisterChildViewModel(PrimaryAdapter);
			((IRelationalViewModel)this).UnregisterChildViewModel(CamerasFirstAdapter);
			((IRelationalViewModel)this).UnregisterChildViewModel(CamerasSecondAdapter);
			((IRelationalViewModel)this).UnregisterChildViewModel(ClientsSecondAdapter);
		}

		/// <summary>
		/// Init runs before the base initialization, so the model and children exist by the time
		/// Catel finishes initializing.
		/// </summary>
		protected override Task InitializeAsync()
		{
			Init();
			DeferValidationUntilFirstSaveCall = false;// validation will not work if this set to true
			return base.InitializeAsync();
		}

		/// <summary>
		/// Releases resources in order. It unhooks the restart event, cancels pending saves or
		/// delays through _lifetime, releases children and the model, and then disposes the message
		/// queue.
		/// </summary>
		protected override Task CloseAsync()
		{
			_settingsDescriptor.Restarted -= OnSettingsDescriptorRestarted;
			// Cancelling aborts any SaveAsync still running and the two-second post-save delay
			// through the linked tokens.
			_lifetime.Cancel();
			_lifetime.Dispose();

			// Model is null if the view model closes before InitializeAsync ran; in that case
			// there are no tokens or children to release.
			if (Model != null)
			{
				UnregisterChildViewModels();
				Model.Dispose();
			}

			MessageQueue.Dispose();
			return base.CloseAsync();
		}
				
		/// <summary>
		/// Calls ExecuteRefreshSetting directly, so it does not depend on RefreshSettingsCommand's
		/// HasExternalChanges condition.
		/// </summary>
		private void OnSettingsDescriptorRestarted(object sender, EventArgs eventArgs)
		{
			// Settings that require a system to be rebooted were applied, and system has been booted. That means we can refresh setting because system is in a new state
			ExecuteRefreshSetting();
		}

		/// <summary>
		/// Because this is async void, all failures are caught here and shown as text instead of
		/// propagating. For example, if the save does not finish within 4 seconds, the timeout
		/// cancels the linked token and the queue shows SetSettingError followed by the exception
		/// message.
		/// </summary>
		private async void ExecuteApplySettingsCommand()
		{
			try
			{
				// The linked source cancels when either the 4-second timeout expires or the view
				// model closes, whichever happens first.
				using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(4.0)))
				using (var cancellation = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeout.Token))
				{
					// The third argument is false here and true in the reboot variant; it is the
					// only difference between the two save calls.
					await Model.SaveAsync(_traceSystem.Trace, cancellation.Token, false);
				}
			}
			catch (Exception ex)
			{
				MessageQueue.Enqueue(Localization.SetSettingError + ": " + ex.Message);
			}
		}

		/// <summary>
		/// Saves with the reboot flag and passes the new endpoints to the observer. It then waits
		/// two seconds and restarts the server; the descriptor's Restarted event later triggers a
		/// refresh.
		/// </summary>
		private async void ExecuteApplySettingsAndRebootCommand()
		{
			try
			{
				using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(4.0)))
				using (var cancellation = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeout.Token))
				{
					await Model.SaveAsync(_traceSystem.Trace, cancellation.Token, true);

					// Skipped when no observer was supplied. Otherwise it receives the server and
					// the IPs and port now held by the model.
					_connectionPointChangingObserver?.ForceSettingsChanging(_settingsDescriptor.Server,
						Model.PrimaryAdapter.Ip, Model.ClientsSecondAdapter.Ip, Model.Port);

					// This delay is bounded only by _lifetime, not by the 4-second timeout, so it
					// runs its full two seconds unless the view model closes.
					await Task.Delay(TimeSpan.FromSeconds(2.0), _lifetime.Token);
					_settingsDescriptor.Restart();
				}
			}
			catch (Exception ex)
			{
				MessageQueue.Enqueue(Localization.SetSettingError + ": " + ex.Message);
			}
		}

		/// <summary>
		/// Handlers are removed from the old objects before Init builds the new model and children.
		/// The old model is disposed only after that, once nothing here refers to it.
		/// </summary>
		private void ExecuteRefreshSetting()
		{
			// Refresh settings
			INetworkSettings oldSettings = Model;
			UnregisterChildViewModels();
			Init();

			// Dispose settings
			oldSettings.Dispose();
		}

		/// <summary>
		/// Only HasUnsavedChanges is handled here; every change is still passed on to Catel's base
		/// handling.
		/// </summary>
		protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(HasUnsavedChanges))
			{
				ApplySettingsCommand.RaiseCanExecuteChanged();
				ApplySettingsAndRebootCommand.RaiseCanExecuteChanged();
			}

			base.OnModelPropertyChanged(sender, e);
		}

		/// <summary>
		/// Any other model adapter property is ignored. For example, an IP edit does not refresh
		/// the flags.
		/// </summary>
		private void AdapterOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(VideoServerNetworkAdapterSettings.IsEnabled) ||
				e.PropertyName == nameof(VideoServerNetworkAdapterSettings.IsDHCPEnabled))
			{
				FillEthernetAdaptersFlags();
				UpdateStatisticVisibility();
			}
		}

		/// <summary>
		/// Statistics for an adapter show only when its model adapter is enabled and its child view
		/// model is neither disconnected nor receiving a DHCP address. For example, an enabled
		/// adapter that is still receiving a DHCP address is hidden.
		/// </summary>
		private void UpdateStatisticVisibility()
		{
			IsPrimaryAdapterStatisticVisible = Model.PrimaryAdapter.IsEnabled && !PrimaryAdapter.IsDisconnected && !PrimaryAdapter.IsDHCPAddressReceiving;
			IsCamerasFirstAdapterStatisticVisible = Model.CameraFirstAdapter.IsEnabled && !CamerasFirstAdapter.IsDisconnected && !CamerasFirstAdapter.IsDHCPAddressReceiving;
			IsCamerasSecondAdapterStatisticVisible = Model.CameraSecondAdapter.IsEnabled && !CamerasSecondAdapter.IsDisconnected && !CamerasSecondAdapter.IsDHCPAddressReceiving;
			IsClientsSecondAdapterStatisticVisible = Model.ClientsSecondAdapter.IsEnabled && !ClientsSecondAdapter.IsDisconnected && !ClientsSecondAdapter.IsDHCPAddressReceiving;
		}

		/// <summary>
		/// Reacts to every property change on any ethernet status, whatever its name, by rerunning
		/// both updates.
		/// </summary>
		private void EthernetAdapterStatisticOnPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			FillEthernetAdaptersFlags();
			UpdateStatisticVisibility();
		}

		/// <summary>
		/// Maps ethernet status indices 0 to 3 onto the four adapters in order. With two statuses,
		/// only the primary and cameras-first flags are written and the other two keep their
		/// previous values. Statuses after index 3 are ignored.
		/// </summary>
		private void FillEthernetAdaptersFlags()
		{
			if (_settingsDescriptor.Server.EthernetAdaptersStates.EthernetAdapters.Count > 0)
			{
				EthernetAdapterStatus ethernetAdapter = _settingsDescriptor.Server.EthernetAdaptersStates.EthernetAdapters[0];
				PrimaryAdapter.IsDisconnected = ethernetAdapter.IsDisconnected;
				PrimaryAdapter.IsLowSpeed = ethernetAdapter.IsLowSpeed;
				PrimaryAdapter.IsDHCPAddressReceiving = ethernetAdapter.IsDHCPAddressReceiving;
			}

			if (_settingsDescriptor.Server.EthernetAdaptersStates.EthernetAdapters.Count > 1)
			{
				EthernetAdapterStatus ethernetAdapter = _settingsDescriptor.Server.EthernetAdaptersStates.EthernetAdapters[1];
				CamerasFirstAdapter.IsDisconnected = ethernetAdapter.IsDisconnected;
				CamerasFirstAdapter.IsLowSpeed = ethernetAdapter.IsLowSpeed;
				CamerasFirstAdapter.IsDHCPAddressReceiving = ethernetAdapter.IsDHCPAddressReceiving;
			}

			if (_settingsDescriptor.Server.EthernetAdaptersStates.EthernetAdapters.Count > 2)
			{
				EthernetAdapterStatus ethernetAdapter = _settingsDescriptor.Server.EthernetAdaptersStates.EthernetAdapters[2];
				CamerasSecondAdapter.IsDisconnected = ethernetAdapter.IsDisconnected;
				CamerasSecondAdapter.IsLowSpeed = ethernetAdapter.IsLowSpeed;
				CamerasSecondAdapter.IsDHCPAddressReceiving = ethernetAdapter.IsDHCPAddressReceiving;
			}

			if (_settingsDescriptor.Server.EthernetAdaptersStates.EthernetAdapters.Count > 3)
			{
				EthernetAdapterStatus ethernetAdapter = _settingsDescriptor.Server.EthernetAdaptersStates.EthernetAdapters[3];
				ClientsSecondAdapter.IsDisconnected = ethernetAdapter.IsDisconnected;
				ClientsSecondAdapter.IsLowSpeed = ethernetAdapter.IsLowSpeed;
				ClientsSecondAdapter.IsDHCPAddressReceiving = ethernetAdapter.IsDHCPAddressReceiving;
			}
		}
		
		/// <summary>
		/// Takes rule callbacks from AreSettingsCorrect and turns only those that concern its own
		/// adapter into field errors in that adapter's validation context. Callbacks with empty
		/// bodies produce no error here.
		/// </summary>
		private sealed class Reporter : ICamerasNetworkInterfaceSettingsErrorsReporter
		{
			private readonly IValidationContext _validationContext;
			/// <summary>
			/// The Id of the model adapter being validated. Callbacks whose id list does not
			/// include it add nothing.
			/// </summary>
			private readonly int _adapterId;

			public Reporter(int adapterId, IValidationContext validationContext)
			{
				_adapterId = adapterId;
				_validationContext = validationContext;
			}

			#region Methods

			public void BothAdaptersAreDisabled(int[] adaptersIds)
			{
			}

			/// <summary>
			/// For example, with ids {1, 2}, a reporter for adapter 2 adds an error on the Ip
			/// field, while a reporter for adapter 3 adds nothing.
			/// </summary>
			public void BothAdaptersHaveTheSameAddress(int[] adaptersIds)
			{
				if (!adaptersIds.Contains(_adapterId))
					return;

				string message = Localization.BothAdaptersHaveTheSameAddress;
				_validationContext.Add(FieldValidationResult.CreateError(VideoServerNetworkAdapterSettingsViewModel.IpProperty, message));
			}

			public void AdaptersHaveDifferentMask(int[] adaptersIds)
			{
				if (!adaptersIds.Contains(_adapterId))
					return;

				string message = Localization.AdaptersHaveDifferentMask;
				_validationContext.Add(FieldValidationResult.CreateError(VideoServerNetworkAdapterSettingsViewModel.MaskProperty, message));
			}

			public void IpInvalidFormat(int adapterId)
			{

			}

			public void MaskInvalidFormat(int adapterId)
			{

			}

			public void IPAddressNotSpecified(int adapterId)
			{

			}

			public void MaskNotSpecified(int adapterId)
			{

			}

			/// <summary>
			/// The error is attached to the adapter's Mode field.
			/// </summary>
			public void Adapter1ShouldBeEnabledToEnableAdapter2(int[] adaptersIds)
			{
				if (!adaptersIds.Contains(_adapterId))
					return;

				string message = Localization.Adapter2ShouldBeEnabledToEnableAdapter3;
				_validationContext.Add(FieldValidationResult.CreateError(VideoServerNetworkAdapterSettingsViewModel.ModeProperty, message));
			}

			/// <summary>
			/// Attaches its error to the Mask field, the same field AdaptersHaveDifferentMask uses,
			/// but with its own message.
			/// </summary>
			public void MasksShouldBeTheSame(int[] adaptersIds)
			{
				if (!adaptersIds.Contains(_adapterId))
					return;

				string message = Localization.MaskShouldBeTheSame;
				_validationContext.Add(FieldValidationResult.CreateError(VideoServerNetworkAdapterSettingsViewModel.MaskProperty, message));
			}

			#endregion
		}

		/// <summary>
		/// Checks all four adapters from the primary adapter's point of view, then revalidates the
		/// other three so that their errors reflect the same state. The primary's validations are
		/// suspended meanwhile, because each sibling's own handler would otherwise revalidate the
		/// primary again.
		/// </summary>
		private void PrimaryAdapterOnValidating(object sender, ValidationEventArgs args)
		{
			var reporter = new Reporter(PrimaryAdapter.Model.Id, args.ValidationContext);
			VideoServerNetworkAdapterSettings.AreSettingsCorrect(
				PrimaryAdapter.Model, CamerasFirstAdapter.Model, CamerasSecondAdapter.Model, ClientsSecondAdapter.Model, reporter);
					
			using(PrimaryAdapter.SuspendValidations(false)) // avoid infinite recursion
			{
				CamerasFirstAdapter.Validate(true);
				CamerasSecondAdapter.Validate(true);
				ClientsSecondAdapter.Validate(true);
			}
		}

		/// <summary>
		/// Follows the same pattern as PrimaryAdapterOnValidating, but reports for the
		/// clients-second adapter and revalidates the other three.
		/// </summary>
		private void ClientsSecondAdapterOnValidating(object sender, ValidationEventArgs args)
		{
			var reporter = new Reporter(ClientsSecondAdapter.Model.Id, args.ValidationContext);
		
			VideoServerNetworkAdapterSettings.AreSettingsCorrect(
				PrimaryAdapter.Model, CamerasFirstAdapter.Model, CamerasSecondAdapter.Model, ClientsSecondAdapter.Model, reporter);
					
			using(ClientsSecondAdapter.SuspendValidations(false)) // avoid infinite recursion
			{
				PrimaryAdapter.Validate(true);
				CamerasFirstAdapter.Validate(true);
				CamerasSecondAdapter.Validate(true);
			}
		}

		/// <summary>
		/// Follows the same pattern, reporting for the cameras-first adapter and suspending its
		/// validations while the other three revalidate.
		/// </summary>
		private void CamerasFirstAdapterOnValidating(object sender, ValidationEventArgs args)
		{
			var reporter = new Reporter(CamerasFirstAdapter.Model.Id, args.ValidationContext);
			
			VideoServerNetworkAdapterSettings.AreSettingsCorrect(
				PrimaryAdapter.Model, CamerasFirstAdapter.Model, CamerasSecondAdapter.Model, ClientsSecondAdapter.Model, reporter);
					
			using(CamerasFirstAdapter.SuspendValidations(false)) // avoid infinite recursion
			{
				PrimaryAdapter.Validate(true);
				CamerasSecondAdapter.Validate(true);
				ClientsSecondAdapter.Validate(true);
			}
		}

		/// <summary>
		/// Follows the same pattern, reporting for the cameras-second adapter and suspending its
		/// validations while the other three revalidate.
		/// </summary>
		private void CamerasSecondAdapterOnValidating(object sender, ValidationEventArgs args)
		{
			var reporter = new Reporter(CamerasSecondAdapter.Model.Id, args.ValidationContext);
			
			VideoServerNetworkAdapterSettings.AreSettingsCorrect(
				PrimaryAdapter.Model, CamerasFirstAdapter.Model, CamerasSecondAdapter.Model, ClientsSecondAdapter.Model, reporter);
					
			using(CamerasSecondAdapter.SuspendValidations(false)) // avoid infinite recursion
			{
				PrimaryAdapter.Validate(true);
				CamerasFirstAdapter.Validate(true);
				ClientsSecondAdapter.Validate(true);
			}
		}

		#endregion
	}
}
