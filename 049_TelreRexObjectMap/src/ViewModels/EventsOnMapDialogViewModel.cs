using System.Threading.Tasks;
using Catel.MVVM;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;

namespace TelreRex.ObjectMap.ViewModels
{
	/// <summary>
	/// The events on the map shown below an events list, with the command that closes it there.
	/// </summary>
	public class EventsOnMapDialogViewModel : ViewModelBase
	{
		public EventsOnMapDialogViewModel(ConstructorArgs args, IViewModelFactory viewModelFactory)
		{
			if (args is null) throw new ArgumentNullException(nameof(args));
			if (viewModelFactory is null) throw new ArgumentNullException(nameof(viewModelFactory));

			EventsOnMapViewModel = viewModelFactory.CreateViewModel<EventsOnMapViewModel>(new EventsOnMapViewModel.ConstructorArgs(args.Events));
			CloseCommand = new Command(args.CloseAction);
		}

		public EventsOnMapViewModel EventsOnMapViewModel { get; }

		public Command CloseCommand { get; }

		protected override Task CloseAsync()
		{
			CatelViewModelHelper.Destroy(EventsOnMapViewModel);
			return base.CloseAsync();
		}

		public class ConstructorArgs
		{
			public IEnumerable<AnalyticsEventViewModel> Events { get; }

			public Action CloseAction { get; }

			public ConstructorArgs(IEnumerable<AnalyticsEventViewModel> events, Action closeAction)
			{
				Events = events ?? throw new ArgumentNullException(nameof(events));
				CloseAction = closeAction ?? throw new ArgumentNullException(nameof(closeAction));
			}
		}
	}
}
