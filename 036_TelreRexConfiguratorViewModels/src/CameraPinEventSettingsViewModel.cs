/*
 * Wraps a camera pin event setting in a Catel view model for editing, with each ViewModelToModel
 * property mapped to the same-named member of the wrapped model. Alongside the editable values, it
 * exposes the channel choices and the pin indexes offered for the selected channel, which come
 * from a lookup the caller supplies. The constructor stores its inputs and builds the pin list
 * once. After that, any change to the channel or pin index rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Settings.Automation;

namespace TelreRex.Configurator.ViewModels
{
	public class CameraPinEventSettingsViewModel : ViewModelBase
	{
		/// <summary>
		/// Set only from the constructor; the ViewModelToModel properties below read and write
		/// through this instance.
		/// </summary>
		public static readonly PropertyData ModelProperty = RegisterProperty<CameraPinEventSettingsViewModel, CameraPinEventSettings>(x => x.Model, (Func<CameraPinEventSettings>)null);
		[Model(SupportIEditableObject = false)]
		public CameraPinEventSettings Model
		{
			get => GetValue<CameraPinEventSettings>(ModelProperty);
			private set => SetValue(ModelProperty, value);
		}

		public static readonly PropertyData ChannelIdProperty = RegisterProperty<CameraPinEventSettingsViewModel, int>(x => x.ChannelId, (Func<int>)null);
		[ViewModelToModel]
		public int ChannelId
		{
			get => GetValue<int>(ChannelIdProperty);
			set => SetValue(ChannelIdProperty, value);
		}

		public static readonly PropertyData PinIndexProperty = RegisterProperty<CameraPinEventSettingsViewModel, int>(x => x.PinIndex, (Func<int>)null);
		[ViewModelToModel]
		public int PinIndex
		{
			get => GetValue<int>(PinIndexProperty);
			set => SetValue(PinIndexProperty, value);
		}

		public static readonly PropertyData IsShortedProperty = RegisterProperty<CameraPinEventSettingsViewModel, bool>(x => x.IsShorted, (Func<bool>)null);
		[ViewModelToModel]
		public bool IsShorted
		{
			get => GetValue<bool>(IsShortedProperty);
			set => SetValue(IsShortedProperty, value);
		}

		public static readonly PropertyData MacrosIDProperty = RegisterProperty<CameraPinEventSettingsViewModel, int>(x => x.MacrosID, (Func<int>)null);
		[ViewModelToModel]
		public int MacrosID
		{
			get => GetValue<int>(MacrosIDProperty);
			set => SetValue(MacrosIDProperty, value);
		}

		public static readonly PropertyData BehaviorProperty = RegisterProperty<CameraPinEventSettingsViewModel, EventBehavior>(x => x.Behavior, (Func<EventBehavior>)null);
		[ViewModelToModel]
		public EventBehavior Behavior
		{
			get => GetValue<EventBehavior>(BehaviorProperty);
			set => SetValue(BehaviorProperty, value);
		}

		/// <summary>
		/// Number of pins the lookup reports for the current channel; it does not count a pin index
		/// added only to keep the current selection listed.
		/// </summary>
		public static readonly PropertyData CameraPinsCountProperty = RegisterProperty<CameraPinEventSettingsViewModel, int>(x => x.CameraPinsCount, (Func<int>)null);
		public int CameraPinsCount
		{
			get => GetValue<int>(CameraPinsCountProperty);
			private set => SetValue(CameraPinsCountProperty, value);
		}

		/// <summary>
		/// Never empty after construction, because the constructor substitutes a one-element list
		/// for an empty input.
		/// </summary>
		public static readonly PropertyData ServerChannelsWithInPinsIdsProperty = RegisterProperty<CameraPinEventSettingsViewModel, IReadOnlyList<int>>(x => x.ServerChannelsWithInPinsIds, (Func<IReadOnlyList<int>>)null);
		public IReadOnlyList<int> ServerChannelsWithInPinsIds
		{
			get => GetValue<IReadOnlyList<int>>(ServerChannelsWithInPinsIdsProperty);
			private set => SetValue(ServerChannelsWithInPinsIdsProperty, value);
		}

		public static readonly PropertyData PossiblePinIndexesProperty = RegisterProperty<CameraPinEventSettingsViewModel, int[]>(x => x.PossiblePinIndexes, (Func<int[]>)null);
		public int[] PossiblePinIndexes
		{
			get => GetValue<int[]>(PossiblePinIndexesProperty);
			private set => SetValue(PossiblePinIndexesProperty, value);
		}

		/// <summary>
		/// Maps a channel id to that channel's pin indexes; its result is read for Length and
		/// Contains, so it has to return an array.
		/// </summary>
		readonly Func<int, int[]> _getCameraPinIndexes;

		public CameraPinEventSettingsViewModel(CameraPinEventSettings settings, IReadOnlyList<int> serverChannelsWithInPinsIds, Func<int, int[]> getCameraPinIndexes)
		{
			using (SuspendChangeNotifications(true))
			{
				Model = settings ?? throw new ArgumentNullException(nameof(settings));
				// When no channel has input pins, the list falls back to the current ChannelId
				// alone, so the selector still holds its own value.
				ServerChannelsWithInPinsIds = serverChannelsWithInPinsIds.Count > 0 ? serverChannelsWithInPinsIds : new int[] { ChannelId };
				_getCameraPinIndexes = getCameraPinIndexes ?? throw new ArgumentNullException(nameof(getCameraPinIndexes));
			}

			// Runs only after the delegate is stored, because building the pin list calls it.
			UpdatePinIndexesProperties();
		}

		protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs args)
		{
			// Channel and pin index are the two inputs of the pin list; CameraPinsCount and
			// PossiblePinIndexes, set inside, fail this test, so updating them causes no re-entry.
			if (args.PropertyName == nameof(ChannelId) || args.PropertyName == nameof(PinIndex))
			{
				UpdatePinIndexesProperties();
			}

			base.OnPropertyChanged(args);
		}

		void UpdatePinIndexesProperties()
		{
			int[] pinIndexes = _getCameraPinIndexes(ChannelId);
			CameraPinsCount = pinIndexes.Length;

			// Example: the lookup returns {0, 1, 2} and PinIndex is 5, so CameraPinsCount is 3 and
			// PossiblePinIndexes becomes {5, 0, 1, 2}; the stored index stays listed though the
			// channel lacks it. An empty lookup result gives a count of 0 and just {PinIndex}.
			if (!pinIndexes.Contains(PinIndex))
			{
				pinIndexes = Enumerable.Repeat(PinIndex, 1).Concat(pinIndexes).ToArray();
			}
			PossiblePinIndexes = pinIndexes;
		}
	}
}
