/*
 * Presents one channel's common settings as editable, change-notifying properties and tracks how
 * they differ from a baseline. The constructor reads the channel's settings into a baseline and a
 * cloned working copy, then loads the properties from the working copy. Each later edit to one of
 * the eleven setting properties is written into the working copy and compared with the baseline to
 * set HasUnsavedChanges. Watcher notifications re-read the channel and compare it with the
 * baseline to set HasExternalChanges. SaveAsync sends the working copy to the server, adopts the
 * result as the new baseline and reloads the properties. Dispose detaches the watcher.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

using Catel.Data;

namespace TelreRex.Configurator.SDK.Models.Channels.Settings
{
	public class ChannelCommonSettings: NotifyObject, ISettings
	{
		#region Constructors
		/// <summary>
		/// Throws ArgumentNullException for a null channel. Cloning gives the working copy its own
		/// object, so edits leave the baseline untouched. The watcher is attached last, after both
		/// snapshots and the properties exist.
		/// </summary>
		public ChannelCommonSettings(TelreRexChannel channel)
		{
			Channel = channel ?? throw new ArgumentNullException(nameof(channel));

			_settingsOriginal = Channel.GetCommonSettings();
			_settingsActual   = _settingsOriginal.Clone();

			InitPropertiesFrom(_settingsActual);

			_watcher                       = TelreRex.Settings.ChannelCommonSettings.CreateWatcher(Channel);
			_watcher.PropertyChanged += WatcherOnPropertyChanged;
		}
		#endregion
		#region Private methods
		/// <summary>
		/// Raises the counter when the token is created and lowers it when disposed. Nested scopes
		/// stack: two open scopes leave it at 2, and edits are tracked again only after both close.
		/// </summary>
		private IDisposable CreateIgnorePropertyChangedMonitor() => new Catel.DisposableToken
		 (this, token => System.Threading.Interlocked.Increment(ref _ignorePropertyChangedCounter),
		        token => System.Threading.Interlocked.Decrement(ref _ignorePropertyChangedCounter)      );

		/// <summary>
		/// Runs under the monitor, so loading values neither writes back into the working copy nor
		/// sets HasUnsavedChanges. Bindings still receive the change notifications.
		/// </summary>
		private void InitPropertiesFrom(TelreRex.Settings.ChannelCommonSettings settings)
		{
			using(CreateIgnorePropertyChangedMonitor())
			{
				Name             = settings.Name;
				ExtraID          = settings.ExtraID;
				ExtraName        = settings.ExtraName;
				Location         = settings.Location;
				ImageTransformation = settings.ImageTransformation;
				Latitude         = settings.Latitude;
				Longitude        = settings.Longitude;
				TitleShort       = settings.TitleShort;
				HomeAddress      = settings.HomeAddress;
				DistrictName     = settings.DistrictName;
				CameraTypeName   = settings.CameraTypeName;
			}
		}
		#endregion
		#region Public methods
		public void Dispose()
		{
			_watcher.PropertyChanged -= WatcherOnPropertyChanged;
			_watcher.Dispose();
		}

		/// <summary>
		/// If ApplySettingsAsync throws, nothing below runs, and the edits and flags stay as they
		/// were. Because of ConfigureAwait(false), the property notifications raised afterwards may
		/// come from a thread other than the caller's.
		/// </summary>
		public async Task SaveAsync(Action<string> trace, System.Threading.CancellationToken cancellationToken, Boolean suppressReconnection = false)
		{
			var newSettings = await Channel.Server.ApplySettingsAsync<TelreRex.Settings.ChannelCommonSettings>(_settingsActual, trace, suppressReconnection, cancellationToken)
			                               .ConfigureAwait(false);

			// The server's returned settings become both the working copy and a fresh baseline
			// clone. This is why both flags can be cleared here.
			_settingsActual   = newSettings;
			_settingsOriginal = _settingsActual.Clone();

			HasUnsavedChanges = HasExternalChanges = false;

			InitPropertiesFrom(_settingsActual);
		}
		#endregion
		#region Overrides
		/// <summary>
		/// Names outside the switch, including HasUnsavedChanges and HasExternalChanges, only go to
		/// the base method. This keeps CheckForUnsavedChanges from starting another round. For
		/// example, changing Name from A to B stores B in the working copy and sets
		/// HasUnsavedChanges. Setting it back to A clears the flag if Equals then finds the copies
		/// equal.
		/// </summary>
		protected override void OnPropertyChanged(String propertyName)
		{
			if(_ignorePropertyChangedCounter > 0)
				base.OnPropertyChanged(propertyName);
			else { switch(propertyName) { case nameof(Name):                  _settingsActual.Name = Name;                                    CheckForUnsavedChanges(); break;
                                              case nameof(ExtraID):               _settingsActual.ExtraID = ExtraID;                              CheckForUnsavedChanges(); break;
                                              case nameof(ExtraName):             _settingsActual.ExtraName = ExtraName;                          CheckForUnsavedChanges(); break;
                                              case nameof(Location):              _settingsActual.Location = Location;                            CheckForUnsavedChanges(); break;
                                              case nameof(ImageTransformation):   _settingsActual.ImageTransformation = ImageTransformation;      CheckForUnsavedChanges(); break;
                                              case nameof(Latitude):              _settingsActual.Latitude = Latitude;                            CheckForUnsavedChanges(); break;
                                              case nameof(Longitude):             _settingsActual.Longitude = Longitude;                          CheckForUnsavedChanges(); break;
                                              case nameof(TitleShort):            _settingsActual.TitleShort = TitleShort;                        CheckForUnsavedChanges(); break;
                                              case nameof(HomeAddress):           _settingsActual.HomeAddress = HomeAddress;                      CheckForUnsavedChanges(); break;
                                              case nameof(DistrictName):          _settingsActual.DistrictName = DistrictName;                    CheckForUnsavedChanges(); break;
                                              case nameof(CameraTypeName):        _settingsActual.CameraTypeName = CameraTypeName;                CheckForUnsavedChanges(); break;
                } base.OnPropertyChanged(propertyName); }
		}
		#endregion
		#region Event handlers
		/// <summary>
		/// Ignores which property the watcher reports and re-checks the whole settings object.
		/// </summary>
		private void WatcherOnPropertyChanged(Object sender, PropertyChangedEventArgs e) => CheckForExternalChanges();
		#endregion
		#region Private methods
		/// <summary>
		/// Compares the live channel against the baseline, not the working copy, so local edits
		/// never count as external. The flag stays set until the next check or a save.
		/// </summary>
		private void CheckForExternalChanges()
		{
			var actual = Channel.GetCommonSettings();
			HasExternalChanges = !_settingsOriginal.Equals(actual);
		}

		/// <summary>
		/// Compares the working copy, after the latest edit, with the baseline from construction or
		/// the last save.
		/// </summary>
		private void CheckForUnsavedChanges()
		{
			HasUnsavedChanges = !_settingsOriginal.Equals(_settingsActual);
		}
		#endregion

		#region Properties
		private TelreRexChannel Channel { get; }

		#region Actual properties
		private String _name;
		public  String  Name
		{
			get => _name;
			set => SetProperty(ref _name, value);
		}

		private String _location;
		public  String  Location
		{
			get => _location;
			set => SetProperty(ref _location, value);
		}

		private ImageTransformationType _imageTransformation;
		public  ImageTransformationType  ImageTransformation
		{
			get => _imageTransformation;
			set => SetProperty(ref _imageTransformation, value);
		}

		private String _extraID;
		public  String  ExtraID
		{
			get => _extraID;
			set => SetProperty(ref _extraID, value);
		}

		private String _extraName;
		public  String  ExtraName
		{
			get => _extraName;
			set => SetProperty(ref _extraName, value);
		}

		private String _latitude;
		public  String  Latitude
		{
			get => _latitude;
			set => SetProperty(ref _latitude, value);
		}

		private String _longitude;
		public  String  Longitude
		{
			get => _longitude;
			set => SetProperty(ref _longitude, value);
		}

		private String _titleShort;
		public  String  TitleShort
		{
			get => _titleShort;
			set => SetProperty(ref _titleShort, value);
		}

		private String _homeAddress;
		public  String  HomeAddress
		{
			get => _homeAddress;
			set => SetProperty(ref _homeAddress, value);
		}

		private String _districtName;
		public  String  DistrictName
		{
			get => _districtName;
			set => SetProperty(ref _districtName, value);
		}

		private String _cameraTypeName;
		public  String  CameraTypeName
		{
			get => _cameraTypeName;
			set => SetProperty(ref _cameraTypeName, value);
		}

		#endregion
		#region Service properties
		/// <summary>
		/// Read straight from the channel each time, so it is not part of the tracked settings.
		/// </summary>
		public Int32 ChannelID => Channel.ChannelID;

		private Boolean _hasUnsavedChanges;
		/// <summary>
		/// Set only by CheckForUnsavedChanges and SaveAsync.
		/// </summary>
		public  Boolean HasUnsavedChanges
		{
			get => _hasUnsavedChanges;
			private set => SetProperty(ref _hasUnsavedChanges, value);
		}

		private Boolean _hasExternalChanges;
		/// <summary>
		/// Set only by CheckForExternalChanges and SaveAsync.
		/// </summary>
		public  Boolean HasExternalChanges
		{
			get => _hasExternalChanges;
			private set => SetProperty(ref _hasExternalChanges, value);
		}
		#endregion
		#endregion

		#region Private fields
		/// <summary>
		/// Baseline as last loaded or saved. Both change checks compare against it.
		/// </summary>
		private TelreRex.Settings.ChannelCommonSettings _settingsOriginal;
		/// <summary>
		/// Receives every tracked property edit and is what SaveAsync sends.
		/// </summary>
		private TelreRex.Settings.ChannelCommonSettings _settingsActual;

		private readonly TelreRex.Settings.IPropertyWatcher _watcher;
		#endregion

		#region Private fields
		/// <summary>
		/// While above zero, OnPropertyChanged only raises the notification.
		/// </summary>
		private Int32 _ignorePropertyChangedCounter;
		#endregion
	}
}
