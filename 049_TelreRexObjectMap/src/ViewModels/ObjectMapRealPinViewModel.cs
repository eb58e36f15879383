using Catel.MVVM;
using TelreRex.Client.SDK;

namespace TelreRex.ObjectMap.ViewModels
{
	/// <summary>
	/// A pin on a map whose model is the connected camera's pin.
	/// </summary>
	public class ObjectMapRealPinViewModel : ObjectMapPinViewModel
	{
		public ObjectMapRealPinViewModel(IObjectMapElement pin, IChannelsPinsProvider pinsProvider, IViewModelFactory viewModelFactory)
			: base(pinsProvider, viewModelFactory, pin)
		{
		}

		protected override ICameraPin CreatePinModel() => PinsProvider.FindAnyPin(Pin.Marker);
	}
}
