/*
 * Base for adders that put one element onto an object map at a position relative to the drop
 * target. Subclasses set the position, decide whether confirmation is needed and show the dialog.
 * ApproveAddition combines these two steps.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Windows;

using GongSolutions.Wpf.DragDrop;

using Catel.MVVM;

using TelreRex.Client.Models;


namespace TelreRex.ObjectMap.ViewModels;


public abstract class AddingElement<TElement> : IAddingElement
	where TElement : IObjectMapElement
{
	protected ObjectMap _objectMap;
	protected readonly IViewModel _dialogContext;
	protected IDialogService _dialogService;
	protected IVisualPropertiesCache<TElement> _cache;
	protected ObservableCollection<TElement> _addedCollection;
	/// <summary>
	/// Stored as fractions of the target's rendered width and height, not in pixels.
	/// </summary>
	protected Point _position;

	public AddingElement(ObjectMap objectMap,
		IViewModel dialogContext,
		IDialogService dialogService,
		IVisualPropertiesCache<TElement> cache,
		ObservableCollection<TElement> addedCollection
		)
	{
		_objectMap = objectMap;
		_dialogContext = dialogContext;
		_dialogService = dialogService;
		_cache = cache;
		_addedCollection = addedCollection;
	}

	public abstract Task AddElementAsync(IDropInfo dropInfo);

	/// <summary>
	/// For example, a drop at (200, 150) on a 400×300 target gives (0.5, 0.5).
	/// </summary>
	protected Point GetRelativeDropPosition(IDropInfo dropInfo)
	{
		var position = dropInfo.DropPosition;
		var width = dropInfo.VisualTarget.RenderSize.Width;
		var height = dropInfo.VisualTarget.RenderSize.Height;
		return new Point(position.X / width, position.Y / height);
	}

	/// <summary>
	/// Returns true at once when no dialog is needed. If the dialog throws, the exception is
	/// written to Trace and treated as a refusal. ConfigureAwait(true) resumes on the captured
	/// context, where the caller then changes the collection.
	/// </summary>
	protected async Task<bool> ApproveAddition()
	{
		if (!ShouldShowDialog()) {
			return true;
		}

		try {
			return await ShowConfirmAddDialogAsync().ConfigureAwait(true);
		}
		catch (Exception ex) {
			Trace.WriteLine(ex);
			return false;
		}
	}

	protected abstract bool ShouldShowDialog();

	protected abstract Task<bool> ShowConfirmAddDialogAsync();
}
