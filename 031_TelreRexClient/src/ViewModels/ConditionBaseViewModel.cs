/*
 * Wraps a condition model for display and acts as a drag source. Its identity properties read
 * straight through to the model on every access. Starting a drag hands out this view model itself
 * with copy and move allowed. The drop-side callbacks do nothing.
 */
using System;
using System.Windows;
using TelreRex.Client.SDK;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;

namespace TelreRex.Client.ViewModels
{
    public class ConditionBaseViewModel : ViewModelBase, IDragSource
	{
		private readonly ConditionBase _model;

		public ConditionBaseViewModel(ConditionBase model)
		{
			_model = model;
		}

		#region Properties

		public TelreRex.Client.SDK.Marker ServerMarker => _model.Marker;

		public string ID => _model.ID;
		public string Name => _model.Name;
		public string Description => _model.Description;
		public bool IsDeleted => _model.IsDeleted;

		#endregion

		#region Drag and Drop

		public bool CanStartDrag(IDragInfo dragInfo)
		{
			return true;
		}

		public void Dropped(IDropInfo dropInfo)
		{
		}

		public void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
		{
		}

		public void DragCancelled()
		{
		}

		public bool TryCatchOccurredException(Exception exception)
		{
			return true;
		}

		public void StartDrag(IDragInfo dragInfo)
		{
			dragInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
			// Drop targets receive the view model itself, so they can read ID or ServerMarker from
			// it.
			dragInfo.Data = this;
		}

		#endregion
	}
}
