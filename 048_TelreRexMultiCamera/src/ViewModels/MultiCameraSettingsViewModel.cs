/*
 * Configures a multi-camera feed by extending the shared condition settings view model with
 * class-counting rules and a device-list width stored on the widget. InitializeAsync creates the
 * rules view model only when none exists yet, wires its add command and change handlers, and loads
 * its conditions. It then refreshes condition names and analytics status before the base
 * initialization runs.
 */
using System;
using System.Threading.Tasks;
using Catel;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.ViewModels;
using TelreRex.EventFeedCore.ViewModels;
using TelreRex.MultiCamera.Core;

namespace TelreRex.MultiCamera.ViewModels
{
	public class MultiCameraSettingsViewModel : ConditionSettingsViewModel
	{
		public static readonly PropertyData DeviceListWidthProperty = RegisterProperty<MultiCameraSettingsViewModel, double>( x => x.DeviceListWidth );

		public MultiCameraSettingsViewModel( IEventFeed eventFeed, IViewModelFactory viewModelFactory,
			IScheduleOptions scheduleOptions )
			: base( eventFeed, viewModelFactory, scheduleOptions )
		{
			EventFeed = eventFeed ?? throw new ArgumentNullException( "eventFeed" );
		}

		/// <summary>
		/// The value is read and written through the base Widget model's DeviceListWidth.
		/// </summary>
		[ViewModelToModel(nameof(Widget), nameof(TelreRex.MultiCamera.Core.MultiCameraWidget.DeviceListWidth))]
		public double DeviceListWidth
		{
			get => GetValue<double>( DeviceListWidthProperty );
			set => SetValue( DeviceListWidthProperty, value );
		}

		protected override async Task InitializeAsync()
		{
			// This guard keeps a repeated initialization from creating and subscribing a second
			// rules view model.
			if( RulesViewModel is null )
			{
				RulesViewModel = ViewModelFactory.CreateViewModel<ClassCountingConditionsViewModel>();
				RulesViewModel.AddConditionToFeedCommand = AddConditionCommand;
				RulesViewModel.Conditions.CollectionChanged += ConditionsOnCollectionChanged;
				RulesViewModel.PropertyChanged += RulesViewModelOnPropertyChanged;
				await RulesViewModel.UpdateConditions();
			}

			UpdateConditionsNames();
			UpdateAnalyticsStatus();

			await base.InitializeAsync();
		}
	}
}
