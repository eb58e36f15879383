using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;

namespace TelreRex.ObjectMap.ViewModels
{
	/// <summary>
	/// A pin on a map with the camera pin it stands for (PinModel), made by the derived kind.
	/// </summary>
	public abstract class ObjectMapPinViewModel : ObjectMapElementViewModel
	{
		public static readonly PropertyData PinModelProperty = RegisterProperty<ObjectMapPinViewModel, ICameraPin>(x => x.PinModel);
		public static readonly PropertyData IsActiveProperty = RegisterProperty<ObjectMapPinViewModel, bool>(x => x.IsActive);

		protected ObjectMapPinViewModel(IChannelsPinsProvider pinsProvider, IViewModelFactory viewModelFactory, IObjectMapElement pin) : base(pin)
		{
			PinsProvider = pinsProvider ?? throw new ArgumentNullException(nameof(pinsProvider));
			ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
			Pin = pin as ObjectMapPin ?? throw new ArgumentException(nameof(pin));
		}

		protected IChannelsPinsProvider PinsProvider { get; }

		protected IViewModelFactory ViewModelFactory { get; }

		public ObjectMapPin Pin { get; }

		/// <summary>
		/// The camera pin; null while none is known.
		/// </summary>
		public ICameraPin PinModel
		{
			get => GetValue<ICameraPin>(PinModelProperty);
			private set => SetValue(PinModelProperty, value);
		}

		/// <summary>
		/// Marks the pin of the event that the events-on-map view shows.
		/// </summary>
		public bool IsActive
		{
			get => GetValue<bool>(IsActiveProperty);
			set => SetValue(IsActiveProperty, value);
		}

		protected abstract ICameraPin CreatePinModel();

		protected override Task InitializeAsync()
		{
			PinModel = CreatePinModel();
			return base.InitializeAsync();
		}
	}
}
