/*
 * Adds a camera for a server channel to the map's camera collection, either from a drag-and-drop
 * or from a given channel and point. Both entry points store the channel and position in fields
 * and then run the same push. The push checks whether the channel may be added, asks for
 * confirmation only on a duplicate marker, builds the camera, applies cached visual properties and
 * adds it.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Linq;

using GongSolutions.Wpf.DragDrop;

using Catel.MVVM;

using TelreRex.Client.SDK;
using TelreRex.Client.Models;


namespace TelreRex.ObjectMap.ViewModels;


public class AddingChannel : AddingElement<ObjectMapCamera>
{
	private IServerChannel _channel = null!;

	/// <summary>
	/// Evaluated on each read, so it checks the channel stored by the latest AddElementAsync call.
	/// </summary>
	private bool _canBeAdded => _channel.CanAddChannelInUserListNoAdam();

	public AddingChannel(ObjectMap objectMap,
		IViewModel dialogContext,
		IDialogService dialogService,
		IVisualPropertiesCache<ObjectMapCamera> cache,
		ObservableCollection<ObjectMapCamera> addedCollection)
		: base(objectMap, dialogContext, dialogService, cache, addedCollection) { }

	public override async Task AddElementAsync(IDropInfo dropInfo)
	{
		// A drop carrying anything other than a channel adds nothing.
		if (dropInfo.Data is not IServerChannel channel) {
			return;
		}

		_channel = channel;

		_position = GetRelativeDropPosition(dropInfo);

		await PushElementToCollectionAsync();
	}

	public async Task AddElementAsync(IServerChannel channel, Point position)
	{
		_channel = channel;

		_position = position;

		await PushElementToCollectionAsync();
	}

	private async Task PushElementToCollectionAsync()
	{
		// The permission check comes before the dialog, so no confirmation is ever shown for a
		// channel that cannot be added.
		if (!_canBeAdded) {
			return;
		}

		if (!await ApproveAddition()) {
			return;
		}

		var camera = CreateObjectMapCamera();

		// The cached visual properties are applied before the camera joins the collection.
		_cache.SetVisualProperties(camera);

		_addedCollection.Add(camera);
	}

	private ObjectMapCamera CreateObjectMapCamera()
	{
		var camera = new ObjectMapCamera(_channel.Name, _channel.Marker);
		camera.MoveToRelativePosition(_position);
		return camera;
	}

	/// <summary>
	/// Confirmation is needed only when the map already holds a camera with this channel's marker.
	/// </summary>
	protected override bool ShouldShowDialog() =>
		_objectMap.Cameras.Any(s => s.Marker == _channel.Marker);

	protected override Task<bool> ShowConfirmAddDialogAsync() =>
		_dialogService.ShowConfirmDialogAsync(_dialogContext,
			Client.Localization.Global.Language.AddCameraDialogTitleText,
			Client.Localization.Global.Language.AddCameraDialogBodyText + " \"" + _channel.Name + "\"?");
}
