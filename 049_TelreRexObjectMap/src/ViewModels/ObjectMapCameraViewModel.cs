using Catel.Data;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.ObjectMap.ViewModels
{
	/// <summary>
	/// A camera on a map: its state, the analytics that runs on it, and the alarm that waits until
	/// its video is opened.
	/// </summary>
	public class ObjectMapCameraViewModel : ObjectMapElementViewModel
	{
		public static readonly PropertyData IsServerConnectProperty = RegisterProperty<ObjectMapCameraViewModel, bool>(x => x.IsServerConnect);
		public static readonly PropertyData IsEnabledProperty = RegisterProperty<ObjectMapCameraViewModel, bool>(x => x.IsEnabled);
		public static readonly PropertyData IsNoSignalProperty = RegisterProperty<ObjectMapCameraViewModel, bool>(x => x.IsNoSignal);
		public static readonly PropertyData IsActiveProperty = RegisterProperty<ObjectMapCameraViewModel, bool>(x => x.IsActive);
		public static readonly PropertyData IsMouseOverProperty = RegisterProperty<ObjectMapCameraViewModel, bool>(x => x.IsMouseOver);
		public static readonly PropertyData AnalyticsModuleProperty = RegisterProperty<ObjectMapCameraViewModel, AnalyticsModule>(x => x.AnalyticsModule);
		public static readonly PropertyData LastEventProperty = RegisterProperty<ObjectMapCameraViewModel, MarkerEvent>(x => x.LastEvent);

		public ObjectMapCameraViewModel(IObjectMapElement camera) : base(camera)
		{
			Camera = camera as ObjectMapCamera ?? throw new ArgumentException(nameof(camera));
		}

		public ObjectMapCamera Camera { get; }

		public bool IsServerConnect
		{
			get => GetValue<bool>(IsServerConnectProperty);
			protected set => SetValue(IsServerConnectProperty, value);
		}

		public bool IsEnabled
		{
			get => GetValue<bool>(IsEnabledProperty);
			protected set => SetValue(IsEnabledProperty, value);
		}

		public bool IsNoSignal
		{
			get => GetValue<bool>(IsNoSignalProperty);
			protected set => SetValue(IsNoSignalProperty, value);
		}

		/// <summary>
		/// Marks the camera of the event that the events-on-map view shows.
		/// </summary>
		public bool IsActive
		{
			get => GetValue<bool>(IsActiveProperty);
			set => SetValue(IsActiveProperty, value);
		}

		public bool IsMouseOver
		{
			get => GetValue<bool>(IsMouseOverProperty);
			set => SetValue(IsMouseOverProperty, value);
		}

		/// <summary>
		/// The analytics that runs on this camera's video; null when none does.
		/// </summary>
		public AnalyticsModule AnalyticsModule
		{
			get => GetValue<AnalyticsModule>(AnalyticsModuleProperty);
			protected set => SetValue(AnalyticsModuleProperty, value);
		}

		/// <summary>
		/// The alarm not yet seen; the view marks the camera while it is set.
		/// </summary>
		public MarkerEvent LastEvent
		{
			get => GetValue<MarkerEvent>(LastEventProperty);
			private set => SetValue(LastEventProperty, value);
		}

		/// <summary>
		/// Takes an event of this camera as its alarm; an event of another source is refused.
		/// </summary>
		public bool PushEvent(MarkerEvent ev)
		{
			if (ev is null || ev.Source != Camera.Marker)
				return false;
			LastEvent = ev;
			return true;
		}

		/// <summary>
		/// Hands over the waiting alarm and clears it.
		/// </summary>
		public MarkerEvent PopEvent()
		{
			var ev = LastEvent;
			LastEvent = null;
			return ev;
		}
	}
}
