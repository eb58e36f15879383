/*
 * Shows either a live event feed view model or a settings view model for the widget in
 * CurrentViewModel, and switches between them when edit mode changes. One event feed instance is
 * passed to each child it creates. The feed is initialized with the widget before the first child
 * is created, and it is disposed when the widget closes.
 */
using System;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.ViewModels;

namespace TelreRex.EventFeed.ViewModels;

public class EventFeedWidgetViewModel : WidgetViewModelBase<EventFeedWidget>
{
	public static readonly PropertyData CurrentViewModelProperty = RegisterProperty(nameof(CurrentViewModel), typeof(IViewModel));

	public IViewModel CurrentViewModel
	{
		get => GetValue<IViewModel>(CurrentViewModelProperty);
		private set => SetValue(CurrentViewModelProperty, value);
	}

	private IEventFeed EventFeed { get; }

	private IViewModelFactory ViewModelFactory { get; }

	public EventFeedWidgetViewModel(EventFeedWidget widget, IEventFeed eventFeed, IViewModelFactory viewModelFactory) : base(widget)
	{
		EventFeed = eventFeed ?? throw new ArgumentNullException(nameof(eventFeed));
		ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
	}

	protected override Task InitializeAsync()
	{
		// The feed gets the widget before any child view model is built from it.
		EventFeed.Initialize(Widget);
		ShowRealtime();

		return base.InitializeAsync();
	}

	protected override void Suspend()
	{
		base.Suspend();

		// Only the realtime view has an expanded event to close, so the settings view is left as
		// it is.
		if (CurrentViewModel is EventFeedViewModel eventFeed)
		{
			eventFeed.CloseExpandedEvent();
		}
	}

	private void ShowRealtime()
	{
		CurrentViewModel = ViewModelFactory.CreateViewModel<EventFeedViewModel>(EventFeed);
	}

	private void ShowSettings()
	{
		CurrentViewModel = ViewModelFactory.CreateViewModel<EventFeedSettingsViewModel>(EventFeed);
	}

	protected override Task CloseAsync()
	{
		// The child is released before the feed it was built from is disposed.
		CurrentViewModel = null;
		EventFeed.Dispose();

		return base.CloseAsync();
	}

	protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
	{
		base.OnPropertyChanged(e);

		// Each switch builds a new child, so leaving edit mode gives a fresh realtime view instead
		// of restoring the old one.
		if (e.PropertyName == nameof(IsInEditMode))
		{
			if (IsInEditMode)
			{
				ShowSettings();
			}
			else
			{
				ShowRealtime();
			}
		}
	}
}
