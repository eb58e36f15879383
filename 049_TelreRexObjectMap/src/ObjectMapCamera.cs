using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Windows.Media;
using TelreRex.Client.SDK;

namespace TelreRex.ObjectMap
{
	/// <summary>
	/// A camera placed on a map: its channel, look, the zone it sees and the event types that raise
	/// its alarm on the map.
	/// </summary>
	[DataContract(Namespace = "", Name = "ObjectMapCamera")]
	public class ObjectMapCamera : ObjectMapElement, IMarked
	{
		[DataMember(Name = "Name")]
		private string _name;

		[DataMember(Name = "Marker")]
		private Marker _marker;

		[DataMember(Name = "Color")]
		private Color _color = Colors.DodgerBlue;

		[DataMember(Name = "BackgroundColor")]
		private Color _backgroundColor = Colors.White;

		[DataMember(Name = "CameraType")]
		private CameraType _cameraType;

		[DataMember(Name = "ShowCameraName")]
		private bool _showCameraName = true;

		[DataMember(Name = "ShowCameraAngleView")]
		private bool _showCameraAngleView = true;

		[DataMember(Name = "ZonePoints")]
		private ObservableCollection<NotifyPoint> _zonePoints;

		public ObjectMapCamera(string name, Marker marker)
		{
			_name = name;
			_marker = marker;
		}

		public string Name => _name;

		public Marker Marker => _marker;

		/// <summary>
		/// Event types that mark the camera on the map: every analytics event of its channel.
		/// </summary>
		public IReadOnlyCollection<Type> EventTypes => KnownEventTypes.GoodEventTypes;

		public Color Color
		{
			get => _color;
			set => SetProperty(ref _color, value);
		}

		public Color BackgroundColor
		{
			get => _backgroundColor;
			set => SetProperty(ref _backgroundColor, value);
		}

		public CameraType CameraType
		{
			get => _cameraType;
			set => SetProperty(ref _cameraType, value);
		}

		public bool ShowCameraName
		{
			get => _showCameraName;
			set => SetProperty(ref _showCameraName, value);
		}

		public bool ShowCameraAngleView
		{
			get => _showCameraAngleView;
			set => SetProperty(ref _showCameraAngleView, value);
		}

		/// <summary>
		/// Corners of the zone the camera sees, in pixels from the camera; null until created.
		/// </summary>
		public ObservableCollection<NotifyPoint> ZonePoints => _zonePoints;

		public void CreateZonePoints()
		{
			_zonePoints = new ObservableCollection<NotifyPoint> { new(0, 0), new(-40, -80), new(40, -80) };
			OnPropertyChanged(nameof(ZonePoints));
		}
	}
}
