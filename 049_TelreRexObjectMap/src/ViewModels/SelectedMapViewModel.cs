using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using GongSolutions.Wpf.DragDrop;

using Catel.MVVM;
using Catel.Data;

using TelreRex.Client.SDK;
using TelreRex.Client.Models;
using TelreRex.Client.Controls.TreeView;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;


namespace TelreRex.ObjectMap.ViewModels;

/// <summary>
/// Abstract view model for one plan open in the editor. It owns the selection, the commands that
/// edit the selected item, and the drop handling that adds cameras, pins and links to other plans.
/// </summary>
public abstract class SelectedMapViewModel : ViewModelBase, IDropTarget
{
	/// <summary>
	/// Source of the camera type choices, listed once in enum declaration order.
	/// </summary>
	public static readonly CameraType[] AllCameraTypes = Enum.GetValues<CameraType>();

	public static readonly PropertyData SelectedMapProperty = RegisterProperty<SelectedMapViewModel, ObjectMap>(x => x.SelectedMap, null);
	public static readonly PropertyData NameProperty = RegisterProperty<SelectedMapViewModel, string>(x => x.Name, null);
	public static readonly PropertyData ImageProperty = RegisterProperty<SelectedMapViewModel, BitmapSource>(x => x.Image, null);
	public static readonly PropertyData SettingsProperty = RegisterProperty<SelectedMapViewModel, ObjectMapsSettings>(x => x.Settings, null);
	public static readonly PropertyData CamerasProperty = RegisterProperty<SelectedMapViewModel, ObservableCollection<ObjectMapCamera>>(x => x.Cameras, null);
	public static readonly PropertyData PinsProperty = RegisterProperty<SelectedMapViewModel, ObservableCollection<ObjectMapPin>>(x => x.Pins, null);
	public static readonly PropertyData TransitionsProperty = RegisterProperty<SelectedMapViewModel, ObservableCollection<ObjectMapTransition>>(x => x.Transitions, null);
	public static readonly PropertyData SelectedElementProperty = RegisterProperty<SelectedMapViewModel, IObjectMapElement?>(x => x.SelectedElement, null);
	public static readonly PropertyData SelectedElementVMProperty = RegisterProperty<SelectedMapViewModel, ObjectMapElementViewModel?>(x => x.SelectedElementVM, null);
	public static readonly PropertyData CameraContextMenuIsOpenProperty = RegisterProperty<SelectedMapViewModel, bool>(x => x.CameraContextMenuIsOpen, null);// if any element is selected this flag means that menu of selected element is open
	public static readonly PropertyData ViewModeProperty = RegisterProperty<SelectedMapViewModel, ObjectMapViewMode>(x => x.ViewMode, null);

	/// <summary>
	/// The map is bound directly, without IEditableObject, so edits made through this view model go
	/// straight to the model with no cancel or rollback.
	/// </summary>
	[Model(SupportIEditableObject = false)]
	public ObjectMap SelectedMap { get => GetValue<ObjectMap>(SelectedMapProperty); private set => SetValue(SelectedMapProperty, value); }

	[ViewModelToModel("SelectedMap", nameof(ObjectMap.Image))]
	public BitmapSource Image { get => GetValue<BitmapSource>(ImageProperty); private set => SetValue(ImageProperty, value); }

	[ViewModelToModel("SelectedMap", nameof(ObjectMap.Name))]
	public string Name => GetValue<string>(NameProperty);

	public ObjectMapsSettings Settings {
		get => GetValue<ObjectMapsSettings>(SettingsProperty);
		private set => SetValue(SettingsProperty, value);
	}

	/// <summary>
	/// This cameras collection is synchronized with &quot;real&quot; <see cref="ObjectMap.Cameras"/> property. When element is added here it is also added 
	/// to actual collection and when element is removed here then it is also removed in actual collection.
	/// </summary>
	[ViewModelToModel("SelectedMap", nameof(ObjectMap.Cameras), Mode = ViewModelToModelMode.Direct)]
	protected ObservableCollection<ObjectMapCamera> Cameras => GetValue<ObservableCollection<ObjectMapCamera>>(CamerasProperty);

	/// <summary>
	/// This pins collection is synchronized with &quot;real&quot; <see cref="ObjectMap.Pins"/> property. When element is added here it is also added 
	/// to actual collection and when element is removed here then it is also removed in actual collection.
	/// </summary>
	[ViewModelToModel("SelectedMap", nameof(ObjectMap.Pins), Mode = ViewModelToModelMode.Direct)]
	protected ObservableCollection<ObjectMapPin> Pins => GetValue<ObservableCollection<ObjectMapPin>>(PinsProperty);

	/// <summary>
	/// This transitions collection is synchronized with &quot;real&quot; <see cref="ObjectMap.Transitions"/> property. When element is added here it is also added 
	/// to actual collection and when element is removed here then it is also removed in actual collection.
	/// </summary>
	[ViewModelToModel("SelectedMap", nameof(ObjectMap.Transitions), Mode = ViewModelToModelMode.Direct)]
	protected ObservableCollection<ObjectMapTransition> Transitions => GetValue<ObservableCollection<ObjectMapTransition>>(TransitionsProperty);



	/// <summary>
	/// Supplied by derived classes. Selecting a camera or pin looks up its view model here, so each
	/// placed element needs a matching entry or SelectedElementVM becomes null.
	/// </summary>
	public abstract ObservableCollection<ObjectMapCameraViewModel> CamerasVM { get; }

	public abstract ObservableCollection<ObjectMapPinViewModel> PinsVM { get; }

	public ObservableViewModelCollection<ObjectMapTransitionViewModel, ObjectMapTransition> TransitionsVM { get; }

	public ObjectMapViewMode ViewMode { get => GetValue<ObjectMapViewMode>(ViewModeProperty); set => SetValue(ViewModeProperty, value); }

	public IObjectMapElement? SelectedElement { get => GetValue<IObjectMapElement?>(SelectedElementProperty); private set => SetValue(SelectedElementProperty, value); }

	public ObjectMapElementViewModel? SelectedElementVM { get => GetValue<ObjectMapElementViewModel?>(SelectedElementVMProperty); private set => SetValue(SelectedElementVMProperty, value); }

	/// <summary>
	/// This flag will be <b>True if any element is selected</b> and <b>context menu of selected element is open</b>.<br/>
	/// Is used in <see cref="TelreRex.ObjectMap.ObjectMapVisualControl"/> class to calculate whether the element should be deselected
	/// or not (i.e. context menu is open so element shouldn't be deselected).
	/// </summary>
	public bool CameraContextMenuIsOpen { get => GetValue<bool>(CameraContextMenuIsOpenProperty); set => SetValue(CameraContextMenuIsOpenProperty, value); }

	private IViewModelFactory ViewModelFactory { get; }

	private IDialogService DialogService { get; }

	private CameraVisualPropertiesCache PrevCameraValues { get; }

	private PinVisualPropertiesCache PrevPinValues { get; }

	private TransitionVisualPropertiesCache PrevTransitionValues { get; }



	public Command<ObjectMapCamera> DeleteCameraCommand { get; }

	public Command<ObjectMapPin> DeletePinCommand { get; }

	public Command<ObjectMapTransition> DeleteTransitionCommand { get; }

	public Command<IObjectMapElement> SelectElementCommand { get; }

	public Command<SolidColorBrush> SelectCameraColorCommand { get; }

	public Command<SolidColorBrush> SelectCameraBackgroundColorCommand { get; }

	public Command<CameraType> SelectCameraTypeCommand { get; }

	public Command<SolidColorBrush> SelectPinBackgroundColorCommand { get; }

	public Command<SolidColorBrush> SelectPinTextColorCommand { get; }

	public Command<SolidColorBrush> SelectTransitionColorCommand { get; }

	public Command SwitchCameraNameVisibilityCommand { get; }

	public Command SwitchCameraAngleViewVisibilityCommand { get; }

	public Command SwitchNameVisibilityCommand { get; }

	public Command RemoveAllSelectionsCommand { get; }

	public Command<ObjectMap> ChangeObjectMapImageCommand { get; }



	/// <summary>
	/// Throws ArgumentNullException when any argument is null. The map's use count is raised here
	/// and is lowered only when DecrementUsing is called.
	/// </summary>
	protected SelectedMapViewModel(ObjectMap map, IViewModelFactory viewModelFactory, IDialogService dialogService)
	{
		ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
		DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));

		SelectedMap = map ?? throw new ArgumentNullException(nameof(map));
		SelectedMap.Increment();

		DeleteCameraCommand = new Command<ObjectMapCamera>(DeleteCamera);
		DeletePinCommand = new Command<ObjectMapPin>(DeletePin);
		DeleteTransitionCommand = new Command<ObjectMapTransition>(DeleteTransition);
		SelectElementCommand = new Command<IObjectMapElement>(SelectElement);
		SelectCameraColorCommand = new Command<SolidColorBrush>(SelectCameraColor);
		SelectCameraTypeCommand = new Command<CameraType>(SelectCameraType);
		SelectPinTextColorCommand = new Command<SolidColorBrush>(SelectPinTextColor);
		SelectPinBackgroundColorCommand = new Command<SolidColorBrush>(SelectPinBackgroundColor);
		SelectCameraBackgroundColorCommand = new Command<SolidColorBrush>(SelectCameraBackgroundColor);
		SwitchNameVisibilityCommand = new Command(SwitchNameVisibility);
		SwitchCameraNameVisibilityCommand = new Command(SwitchCameraNameVisibility);
		SwitchCameraAngleViewVisibilityCommand = new Command(SwitchCameraAngleViewVisibility);
		SelectTransitionColorCommand = new Command<SolidColorBrush>(SelectTransitionColor);
		RemoveAllSelectionsCommand = new Command(RemoveAllSelections);
		// The command parameter is ignored and the currently selected map always gets the new
		// image. A failure is reported through TaskWatcher instead of being thrown back into WPF.
		ChangeObjectMapImageCommand = new Command<ObjectMap>(() => TaskWatcher.Watch(ChangeObjectMapImageAsync(), "Change image failed!"));

		Settings = new ObjectMapsSettings();

		// This runs after SelectedMap is set, so the Transitions collection is already bound to
		// the model. Each model item gets a transition view model that is destroyed when the item
		// is removed.
		TransitionsVM = new ObservableViewModelCollection<ObjectMapTransitionViewModel, ObjectMapTransition>(
			Transitions, 
			CreateTransitionViewModel, 
			DeleteTransitionViewModel);

		PrevCameraValues = new CameraVisualPropertiesCache();
		PrevPinValues = new PinVisualPropertiesCache();
		PrevTransitionValues = new TransitionVisualPropertiesCache();
	}

	#region Commands

	/// <summary>
	/// The selection-editing commands below cast SelectedElement without checking it. They must
	/// only be bound where the selected element is of the matching type, or they throw.
	/// </summary>
	private void SelectCameraColor(SolidColorBrush color)
	{
		((ObjectMapCamera)SelectedElement!).Color = color.Color;
	}

	private void SelectCameraType(CameraType type)
	{
		((ObjectMapCamera)SelectedElement!).CameraType = type;
	}

	private void SelectPinBackgroundColor(SolidColorBrush color)
	{
		((ObjectMapPin)SelectedElement!).BackgroundColor = color.Color;
	}

	private void SelectCameraBackgroundColor(SolidColorBrush color)
	{
		((ObjectMapCamera)SelectedElement!).BackgroundColor = color.Color;
	}

	private void SelectPinTextColor(SolidColorBrush color)
	{
		((ObjectMapPin)SelectedElement!).TextColor = color.Color;
	}

	private void SelectTransitionColor(SolidColorBrush color)
	{
		((ObjectMapTransition)SelectedElement!).Color = color.Color;
	}

	private void SwitchNameVisibility()
	{
		ObjectMapPin selectedPin = (ObjectMapPin)SelectedElement!;
		selectedPin.NameIsVisible = !selectedPin.NameIsVisible;
	}

	private void SwitchCameraNameVisibility()
	{
		if (SelectedElement is ObjectMapCamera selectedCamera) {
			selectedCamera.ShowCameraName = !selectedCamera.ShowCameraName;
		}

		// The menu flag is cleared even when no camera is selected, so the next outside click can
		// deselect again.
		CameraContextMenuIsOpen = false;
	}

	private void SwitchCameraAngleViewVisibility()
	{
		if (SelectedElement is ObjectMapCamera selectedCamera) {
			selectedCamera.ShowCameraAngleView = !selectedCamera.ShowCameraAngleView;
		}

		CameraContextMenuIsOpen = false;
	}

	public void SelectElement(IObjectMapElement element)
	{
		SelectedElement = element;
	}

	/// <summary>
	/// Removing from these collections also removes the item from the map model, and for
	/// transitions it destroys the view model as well. Removing an item that is not present does
	/// nothing.
	/// </summary>
	private void DeleteCamera(ObjectMapCamera element)
	{
		Cameras.Remove(element);
	}

	private void DeletePin(ObjectMapPin element)
	{
		Pins.Remove(element);
	}

	private void DeleteTransition(ObjectMapTransition element)
	{
		Transitions.Remove(element);
	}

	/// <summary>
	/// This method is used mostly in view to deselect all elements.
	/// </summary>
	public void RemoveAllSelections()
	{
		SelectedElement = null;
	}

	#endregion

	#region ObservableViewModelCollection creator and destroyer

	// This method is self-sufficient. If we add VM in Transitions collection TransitionsVM automatically become 
	// synchronized and viewModel will be created. If we remove item in TransitionsVM collection then automatically 
	// Transitions collection become synchronized and original element will be removed from map
	private static void DeleteTransitionViewModel(ObjectMapTransitionViewModel viewModel)
	{
		CatelViewModelHelper.Destroy(viewModel);
	}

	/// <summary>
	/// Method which is called each time adding new TransitionVM.
	/// </summary>
	private ObjectMapTransitionViewModel CreateTransitionViewModel(ObjectMapTransition model)
	{
		var viewModel = ViewModelFactory.CreateViewModel<ObjectMapTransitionViewModel>(model);

		// InitImage is called before reading Image because a transition can be created before the
		// plan image has been loaded. Image is assumed to be non-null afterwards.
		SelectedMap.InitImage();
		viewModel.InitializeFromImage(SelectedMap.Image!.PixelWidth, SelectedMap.Image.PixelHeight);

		return viewModel;
	}

	#endregion

	#region PropertyChanged event

	/// <summary>
	/// Exactly one PropertyChanged handler is attached to the selected element at a time. It is
	/// detached from the old value before being attached to the new one, so deselecting or
	/// switching selection leaves no stale subscription.
	/// </summary>
	protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
	{
		base.OnPropertyChanged(e);

		/* Catel automatically subscribes on each property from each object in our collections (i.e. if object
		 * has BackgroundColor and NameIsVisible then it will subscribe on PropertyChanged for these 2
		 * properties). But in our application we want to track when one property changes we want to save cache for other
		 * properties which hasn't been changed. That's why subscriptions are being created in method and when
		 * the event will be triggered we will just put changed property to cache.
		 */

		if (e.PropertyName == nameof(SelectedElement)) {
			if (e.OldValue is ObjectMapCamera oldCameraValue) {
				oldCameraValue.PropertyChanged -= SelectedCamera_PropertyChanged;
				// SelectedElementVM is cleared whenever the old selection is unhooked. If the new
				// value is not a known element type, SelectedElementVM stays null.
				SelectedElementVM = null;
			}

			if (e.OldValue is ObjectMapPin oldPinValue) {
				oldPinValue.PropertyChanged -= SelectedPin_PropertyChanged;
				SelectedElementVM = null;
			}

			if (e.OldValue is ObjectMapTransition oldTransitionValue) {
				oldTransitionValue.PropertyChanged -= SelectedTransition_PropertyChanged;
				SelectedElementVM = null;
			}

			if (e.NewValue is ObjectMapCamera newCameraValue) {
				newCameraValue.PropertyChanged += SelectedCamera_PropertyChanged;
				SelectedElementVM = CamerasVM.FirstOrDefault(c => c.Camera == newCameraValue);
			}

			if (e.NewValue is ObjectMapPin newPinValue) {
				newPinValue.PropertyChanged += SelectedPin_PropertyChanged;
				SelectedElementVM = PinsVM.FirstOrDefault(p => p.Pin == newPinValue);
			}

			if (e.NewValue is ObjectMapTransition newTransitionValue) {
				newTransitionValue.PropertyChanged += SelectedTransition_PropertyChanged;
				SelectedElementVM = TransitionsVM.FirstOrDefault(t => t.Transition == newTransitionValue);
			}
		}
	}

	/// <summary>
	/// Each change to the selected element's visual properties is stored as the default for the
	/// next element of the same kind that is added.
	/// </summary>
	private void SelectedCamera_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		ObjectMapCamera camera = (ObjectMapCamera)sender!;

		PrevCameraValues.CacheVisualProperties(camera, e);
	}

	private void SelectedPin_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		ObjectMapPin pin = (ObjectMapPin)sender!;

		PrevPinValues.CacheVisualProperties(pin, e);
	}

	private void SelectedTransition_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		ObjectMapTransition transition = (ObjectMapTransition)sender!;

		PrevTransitionValues.CacheVisualProperties(transition, e);
	}
	#endregion

	/// <summary>
	/// Transition view models are cleared before the collection is disposed so each one goes
	/// through DeleteTransitionViewModel. Clearing the selection then detaches the element's
	/// PropertyChanged handler.
	/// </summary>
	protected override Task CloseAsync()
	{
		TransitionsVM.Clear();
		TransitionsVM.Dispose();

		RemoveAllSelections();

		return base.CloseAsync();
	}

	/// <summary>
	/// Positions are stored relative to the image, so every item is re-laid out from the new pixel
	/// size. For example, a relative X of 0.5 on a 2000 px wide image is placed at 1000 px.
	/// </summary>
	public async Task ChangeObjectMapImageAsync()
	{
		await SelectedMap.ChangeImageAsync().ConfigureAwait(true);
		// ConfigureAwait(true) keeps execution on the UI thread, which is required for setting the
		// bound Image property and updating the view models.
		Image = SelectedMap.Image!;

		// update map info

		foreach (var camera in CamerasVM) {
			camera.InitializeFromImage(Image.PixelWidth, Image.PixelHeight);
		}

		foreach (var pin in PinsVM) {
			pin.InitializeFromImage(Image.PixelWidth, Image.PixelHeight);
		}

		foreach (var transition in TransitionsVM) {
			transition.InitializeFromImage(Image.PixelWidth, Image.PixelHeight);
		}
	}

	#region IDropTarget implementation

	/// <summary>
	/// Lets callers place a camera without a drag. The position must already be relative, in the
	/// range 0 to 1.
	/// </summary>
	public Task AddCamera(IServerChannel channel, Point position) =>
		new AddingChannel(SelectedMap, this, DialogService, PrevCameraValues, Cameras)
		.AddElementAsync(channel, position);

	private static bool CanDrop(IDropInfo dropInfo)
	{
		switch (dropInfo.Data) {
			// Only channels that pass CanAddChannelInUserListNoAdam are accepted, so DragOver and
			// Drop both refuse any other channel.
			case IServerChannel channel when channel.CanAddChannelInUserListNoAdam():
			case PinDragInfo pin:
			case TreeContent:
				return true;
		}

		return false;
	}

	void IDropTarget.DragOver(IDropInfo dropInfo)
	{
		// The selection is cleared on every drag movement so a dropped item does not edit or
		// deselect the previously selected element.
		RemoveAllSelections();

		dropInfo.Effects = CanDrop(dropInfo) ? DragDropEffects.Copy | DragDropEffects.Move : DragDropEffects.None;
	}

	void IDropTarget.Drop(IDropInfo dropInfo)
	{
		if (!CanDrop(dropInfo)) {
			return;
		}

		var adder = CreateAddingElement(dropInfo);
		if (adder is not null) {
			TaskWatcher.Watch(adder.AddElementAsync(dropInfo), "smth bad happened");
		}
	}

	/// <summary>
	/// Builds a fresh adder for each drop because adders keep per-drop state in their fields. Data
	/// of any unhandled type produces null and is ignored.
	/// </summary>
	private IAddingElement? CreateAddingElement(IDropInfo dropInfo) => dropInfo.Data switch {
		IServerChannel => new AddingChannel(SelectedMap, this, DialogService, PrevCameraValues, Cameras),
		PinDragInfo => new AddingPin(SelectedMap, this, DialogService, PrevPinValues, Pins),
		TreeContent => new AddingTransition(SelectedMap, this, DialogService, PrevTransitionValues, Transitions),
		_ => null
	};

	#endregion

	public void DecrementUsing() =>
		SelectedMap.DecrementUsing();

}
