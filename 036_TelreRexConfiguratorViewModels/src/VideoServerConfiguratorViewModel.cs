/*
 * Drives the settings pages of one video server. Once the server is connected, it fills the
 * inherited Settings list with page descriptors and registers itself for shortcut navigation. If
 * the server is not yet connected at initialization, the build waits for the model's Connected
 * event, which is unsubscribed after its first firing and again on close. SelectShortcut later
 * jumps to a page by descriptor type.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Catel.Data;
using Catel.IoC;
using Catel.MVVM;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Configurator.SDK.Services;
using TelreRex.Configurator.Services;
using TelreRex.ConfiguratorCore.Services;

namespace TelreRex.Configurator.ViewModels
{
	public class VideoServerConfiguratorViewModel : ServerConfiguratorViewModel, IShortcutNode
	{
		readonly IShortcutService _shortcutService;

		public override string DialogHostId => "VideoServerConfiguratorDialogHostId";

		VideoServer Server => (VideoServer)Model;

		public bool IsQualityControl { get; }

		public VideoServerConfiguratorViewModel(IVideoServer server, IServersProvider<IVideoServer> videoServersProvider, IViewModelFactory viewModelFactory, IDialogService dialogService,
				IShortcutService shortcutService, SDK.Config.IDataModel<SDK.Config.ISession> sessionModel)
			: base(server, videoServersProvider, viewModelFactory, dialogService)
		{
			_shortcutService = shortcutService ?? throw new ArgumentNullException(nameof(shortcutService));

			// Read once here, so later session changes neither add nor remove the quality control
			// page.
			IsQualityControl = sessionModel.Data.IsQualityControl;
		}

		protected override Task InitializeAsync()
		{
			if (Server.IsConnected)
			{
				InitializeSettings();
			}
			else
			{
				Model.Connected += OnServerConnected;
			}

			return base.InitializeAsync();
		}

		void OnServerConnected()
		{
			// Unsubscribing first makes the settings build run for one connection only, not on
			// every reconnect.
			Model.Connected -= OnServerConnected;

			InitializeSettings();
		}

		protected override void ConnectAsync()
		{
			_videoServersProvider.TryToConnect(Server);
		}

		protected override Task CloseAsync()
		{
			_shortcutService.Unregister(this);

			Model.Connected -= OnServerConnected;

			return base.CloseAsync();
		}

		void InitializeSettings()
		{
			// Clearing keeps the list free of duplicates if this runs again; statistics is the
			// first entry and the initially selected page.
			Settings.Clear();

			var statisticDescriptor = new VideoServerStatisticDescriptor(Server);
			Settings.Add(statisticDescriptor);
			SelectedSetting = statisticDescriptor;

			Settings.Add(new VideoServerCommonSettingsDescriptor(Server));
			Settings.Add(new VideoServerNetworkSettingsDescriptor(Server));
			Settings.Add(new ServerSecurityRootConfigurationsDescriptor(Server));

			Settings.Add(new TimeZonesSettingsDescriptor(Server));
			if (Server.IsDiskInfoSupported)
			{
				Settings.Add(new StorageDescriptor(Server));
			}
			Settings.Add(new ServerAutomationConfigurationsDescriptor(Server));
			// Needs both flags; either one alone leaves the ONVIF wizard out.
			if (Server.IsDiscoveredOnvifCamerasSupported && Server.HasAdditionalNetworkAdaptersForCameras)
			{
				var onvifCamerasWizzardDescriptor = new OnvifCamerasWizzardDescriptor(Server);
				Settings.Add(onvifCamerasWizzardDescriptor);
			}

			var serverConfigurationsDescriptor = new ServerConfigurationsDescriptor(Server);
			Settings.Add(serverConfigurationsDescriptor);

			if (IsQualityControl)
			{
				Settings.Add(new ServerQualityControlDescriptor(Server));
			}

			// Registered only after the list is built, so shortcut selection can find the pages;
			// CloseAsync undoes this registration.
			_shortcutService.Register(this);
		}

		public bool SelectShortcut(object shortcutData = null)
		{
			if (shortcutData is not Type targetType)
			{
				return false;
			}

			// The first descriptor of the given type or a subtype wins; when none matches, the
			// negative-index check below returns false.
			var targetSettings = Settings.FirstOrDefault(x => targetType.IsInstanceOfType(x));

			int index = Settings.IndexOf(targetSettings);
			if (index < 0)
			{
				return false;
			}

			SelectedSettingIndex = index;

			return true;
		}
	}
}
