/*
 * Backs a channel tree panel: it wraps an IChannelTree model, shows its items through a lazily
 * built hierarchical collection view, and applies sorting, text filtering and find-next or
 * find-previous over that one view. Search text flows from the bound SearchingText property
 * through its registered change callback into ChangeFilter. The sort commands push
 * SortDescriptions onto the view and record the chosen order in the model's SortPropertyDirections
 * list. Opening a channel tooltip creates or reuses a single realtime player view model, and a
 * drop on the tree either raises an event or removes a dragged pin or sensor from its source. The
 * model must be assigned before ViewSource is first read, because the view is built from
 * Model.Items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.VirtualTree.ViewCollections;
using TelreRex.Client.VirtualTree.ViewCollections.Managers;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels
{
	public sealed class ChannelsViewModel : ViewModelBase, IDropTarget
	{
		#region Private

		/// <summary>
		/// Catel model property; the ViewModelToModel attributes below map their view-model
		/// properties onto this instance, and IEditableObject support is turned off for it.
		/// </summary>
		[Model( SupportIEditableObject = false )]
		IChannelTree Model
		{
			[DebuggerStepThrough]
			get { return GetValue<IChannelTree>( TreeObjectModelProperty ); }
			[DebuggerStepThrough]
			set { SetValue( TreeObjectModelProperty, value );}
		}

		#endregion

		#region Fields

		/// <summary>
		/// Cache for ViewSource; it stays null until first access, after which the same view is
		/// reused for sorting, filtering and finding.
		/// </summary>
		private ICollectionView _view;
		/// <summary>
		/// True only while NextSearchItem or PrevSearchItem runs FindNext, so selection changes
		/// made by the find are stored in SelectedItem without raising change notification.
		/// </summary>
		private bool _isFindingChanges;
		#endregion
		
		#region Properties

		public TreeObjectViewModel SelectedItem
		{
			[DebuggerStepThrough]
			get{ return GetValue<TreeObjectViewModel>( SelectedItemProperty ); }
			[DebuggerStepThrough]
			set{ SetValue( SelectedItemProperty, value, !_isFindingChanges );}
		}

		[ViewModelToModel(nameof(Model), nameof(IChannelTree.SearchSelectedItem))]
		public SearchResultViewModel SearchSelectedItem
		{
			[DebuggerStepThrough]
			get{ return GetValue<SearchResultViewModel>( SearchSelectedItemProperty ); }
			[DebuggerStepThrough]
			set{ SetValue( SearchSelectedItemProperty, value );}
		}

		[ViewModelToModel(nameof(Model), nameof(IChannelTree.SortPropertiesDirection))]
		public List<SortPropertyDirection> SortPropertyDirections
		{
			[DebuggerStepThrough]
			get{ return GetValue<List<SortPropertyDirection>>( SortPropertyDirectionsProperty ); }
			[DebuggerStepThrough]
			set{ SetValue( SortPropertyDirectionsProperty, value );}
		}

		/// <summary>
		/// Index into SearchDataSource; reset to 0 whenever SearchingText changes, and set to -1 by
		/// SetSelectedIndexByItem when the item is not in that list.
		/// </summary>
		public int SearchSelectedIndex
		{

			[DebuggerStepThrough]
			get{ return GetValue<int>( SearchSelectedIndexProperty ); }
			[DebuggerStepThrough]
			set{ SetValue( SearchSelectedIndexProperty, value );}
		}

		[ViewModelToModel(nameof(Model), nameof(IChannelTree.SearchingText))]
		public string SearchingText
		{

			[DebuggerStepThrough]
			get{ return GetValue<string>( SearchingTextProperty ); }
			[DebuggerStepThrough]
			set{ SetValue( SearchingTextProperty, value );}
		}

		/// <summary>
		/// Set to false by every call of Sort(IEnumerable); nothing here sets it back to its
		/// registered default of true.
		/// </summary>
		public bool SortFoldersAscending
		{

			[DebuggerStepThrough]
			get{ return GetValue<bool>( SortFoldersAscendingProperty ); }
			[DebuggerStepThrough]
			set{ SetValue( SortFoldersAscendingProperty, value ); }
		}

		/// <summary>
		/// Holds the single tooltip preview player; only ShowPlayer and CloseAsync replace it.
		/// </summary>
		public SingleRealtimePlayerViewModel SinglePlayerViewModel
		{
			[DebuggerStepThrough]
			get { return GetValue<SingleRealtimePlayerViewModel>( SinglePlayerViewModelProperty ); }
			[DebuggerStepThrough]
			private set { SetValue( SinglePlayerViewModelProperty, value ); }
		}

		private IViewModelFactory ViewModelFactory { get; }

		/// <summary>
		/// Read-only mirror of the model's Items; the view built by CreateView wraps Model.Items
		/// directly rather than this property.
		/// </summary>
		[ViewModelToModel( nameof( Model ), nameof( IChannelTree.Items ) )]
		public ReadOnlyObservableCollection<TreeObjectViewModel> TreeDataSource
		{
			[DebuggerStepThrough]
			get { return GetValue<ReadOnlyObservableCollection<TreeObjectViewModel>>( TreeDataSourceProperty ); }
		}

		[ViewModelToModel( nameof( Model ), nameof( IChannelTree.SearchItems ) )]
		public ReadOnlyObservableCollection<SearchResultViewModel> SearchDataSource
		{
			[DebuggerStepThrough]
			get { return GetValue<ReadOnlyObservableCollection<SearchResultViewModel>>( SearchDataSourceProperty ); }
		}
		
		[ViewModelToModel(nameof(Model), nameof(IChannelTree.ChannelsCount))]
		public int ChannelsCount
		{

			[DebuggerStepThrough]
			get{ return GetValue<int>( ChannelsCountProperty ); }
		}
		
		public Command<FolderStateInfo> AddFolderToViewCommand
		{

			[DebuggerStepThrough]
			get{ return GetValue<Command<FolderStateInfo>>( AddFolderToViewCommandProperty ); }
			[DebuggerStepThrough]
			set{ SetValue( AddFolderToViewCommandProperty, value ); }
		}

		public Command<FolderStateInfo> CreateAppropriateViewCommand
		{

			[DebuggerStepThrough]
			get{ return GetValue<Command<FolderStateInfo>>( CreateAppropriateViewCommandProperty ); }
			[DebuggerStepThrough]
			set{ SetValue( CreateAppropriateViewCommandProperty, value ); }
		}

		public Command<IServerChannel> ChannelDisconnectCommand
		{
			[DebuggerStepThrough]
			get { return GetValue<Command<IServerChannel>>( ChannelDisconnectCommandProperty ); }
			[DebuggerStepThrough]
			set { SetValue( ChannelDisconnectCommandProperty, value ); }
		}

		public Command<IServerChannel> ChannelConnectCommand
		{
			[DebuggerStepThrough]
			get { return GetValue<Command<IServerChannel>>( ChannelConnectCommandProperty ); }
			[DebuggerStepThrough]
			set { SetValue( ChannelConnectCommandProperty, value ); }
		}

		public Command<ICameraPin> PinConnectCommand
		{
			[DebuggerStepThrough]
			get { return GetValue<Command<ICameraPin>>(PinConnectCommandProperty); }
			[DebuggerStepThrough]
			set { SetValue(PinConnectCommandProperty, value); }
		}

		public Command<IServerChannel> TooltipOpenCommand { get; }

		public Command InvalidateContextMenuCommand { get; }
		public Command SortNameCommand { get; }
		public Command SortChannelCommand { get; }
		public Command<SearchResultViewModel>SetSelectedIndexByItemCommand { get; }
		public Command<int>NextSearchItemCommand { get; }
		public Command<int>PrevSearchItemCommand { get; }
		public Command ClearSearchingTextCommand { get; }

		public bool IsSortChannelAscend
		{
			[DebuggerStepThrough]
			get { return GetValue<bool>( IsSortChannelAscendProperty ); }
			[DebuggerStepThrough]
			set { SetValue( IsSortChannelAscendProperty, value ); }
		}

		public bool IsSortNameAscend
		{
			[DebuggerStepThrough]
			get { return GetValue<bool>( IsSortNameAscendProperty ); }
			[DebuggerStepThrough]
			set { SetValue( IsSortNameAscendProperty, value ); }
		}

		public ICollectionView ViewSource => _view ?? ( _view = CreateView() );

		/// <summary>
		/// Wraps Model.Items in a hierarchical view whose children come from each item's
		/// SubElements, so Model must already be set. Refresh runs before MoveCurrentToFirst so the
		/// current position is set against the refreshed contents.
		/// </summary>
		private ICollectionView CreateView()
		{
			var view = HierarchyCollectionViewFactory.GetCollectionView( Model.Items, 
				p => p.SubElements, new ChannelViewOrderManager(), new ChannelViewExpandManager() );
			view.SelectionMode = SelectorMode.SingleItemHighlighted;
			view.Refresh();
			view.MoveCurrentToFirst();
			return view;
		}

		#endregion

		#region Events

		/// <summary>
		/// Raised from Drop for a dropped video cell; the handler receives that cell view model.
		/// </summary>
		public event EventHandler<VideoCellBaseViewModel> VideoCellVmDropped;
		public event EventHandler<IServerChannel> ChannelDropped;

		#endregion

		#region Constructors

		public ChannelsViewModel( IChannelTree model, IViewModelFactory viewModelFactory )
		{
			ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException( nameof( viewModelFactory ) );
			Model = model ?? throw new ArgumentNullException( nameof( model ) );
			SortNameCommand = new Command( () => Sort( nameof( TreeObjectViewModel.Name )));
			// The "ID" key here must match the case labels in the constructor loop and in
			// Sort(string), or the channel direction flag is never read.
			SortChannelCommand = new Command( () => Sort( "ID" ));
			SetSelectedIndexByItemCommand = new Command<SearchResultViewModel>(SetSelectedIndexByItem);
			NextSearchItemCommand = new Command<int>(NextSearchItem);
			PrevSearchItemCommand = new Command<int>(PrevSearchItem);
			ClearSearchingTextCommand = new Command(ClearSearchingText);
			// Re-queries CanExecute of the connect and disconnect commands; the null checks matter
			// because those commands are settable and may be unassigned.
			InvalidateContextMenuCommand = new Command( () =>
			{
				ChannelConnectCommand?.RaiseCanExecuteChanged();
				ChannelDisconnectCommand?.RaiseCanExecuteChanged();
			});

			TooltipOpenCommand = new Command<IServerChannel>( ShowPlayer );

			// Seeds the two direction flags from the model's stored sort list, so the next click
			// of a sort command starts from the saved direction; entries for other properties are
			// ignored. This reads a Model-mapped property, which is why Model is assigned above
			// first.
			foreach ( var sortPropertyDirection in SortPropertyDirections )
			{
				switch ( sortPropertyDirection.PropertyName )
				{
					case "ID":
						IsSortChannelAscend = sortPropertyDirection.SortDirection == ListSortDirection.Ascending;
						break;
					case nameof( TreeObjectViewModel.Name ):
						IsSortNameAscend = sortPropertyDirection.SortDirection == ListSortDirection.Ascending;
						break;
					default:
						break;
				}
			}

			// Reapplies the stored order to the view; this first read of ViewSource also builds
			// it.
			Sort( SortPropertyDirections );
		}

		#endregion

		#region Private
		
		/// <summary>
		/// A null, disabled, non-realtime or IsAdam channel tears down any existing player and
		/// clears the property. Otherwise one player is created through the factory on first use
		/// and then reused, each call switching it to the channel's marker; the null checks cover a
		/// factory that returns null.
		/// </summary>
		private void ShowPlayer( IServerChannel channel )
		{
			if ( channel == null || !channel.IsEnabled || !channel.CanRealtimeVideo || channel.IsAdam )
			{
				SinglePlayerViewModel?.Destroy();
				SinglePlayerViewModel = null;
				return;
			}

			var marker = channel.Marker;

			SinglePlayerViewModel
				??= ViewModelFactory.CreateViewModel<SingleRealtimePlayerViewModel>( null );
			if ( SinglePlayerViewModel != null ) SinglePlayerViewModel.NotCreateCameraOverlay = true;
			SinglePlayerViewModel?.SwitchTo( marker );
		}

		protected override void OnPropertyChanged( AdvancedPropertyChangedEventArgs e )
		{
			base.OnPropertyChanged( e );

			// Any change to SearchingText restarts search navigation at the first result.
			if ( e.PropertyName == nameof(SearchingText))
				SetSelectedIndex( 0 );
		}

		private void SetSelectedIndex( int index )
		{
			SearchSelectedIndex = index;
		}

		private void SetSelectedIndexByItem( SearchResultViewModel searchResult )
		{
			if ( searchResult == null )
				return;

			SearchSelectedIndex = SearchDataSource.IndexOf( searchResult );
		}

		/// <summary>
		/// Predicate for FindNext: it matches items whose Name contains SearchingText, ignoring
		/// case under invariant-culture rules; anything that is not a tree item never matches.
		/// </summary>
		private bool OnSearchPredicate(object obj)
		{
			if(!(obj is TreeObjectViewModel item))
				return false;

			return CultureInfo.InvariantCulture.CompareInfo.IndexOf( item.Name, SearchingText, 
				       CompareOptions.IgnoreCase ) >= 0;
		}

		private void NextSearchItem(int index)
		{
			// The flag is set around the FindNext call only, so selection changes it causes are
			// stored silently; a view that is not an IFinderView makes this a no-op.
			_isFindingChanges = true;
			if ( ViewSource is IFinderView view )
				view.FindNext(OnSearchPredicate, FindDirection.Next);
			_isFindingChanges = false;
		}
		
		private void PrevSearchItem(int index)
		{
			_isFindingChanges = true;
			if ( ViewSource is IFinderView view )
				view.FindNext(OnSearchPredicate, FindDirection.Previous);
			_isFindingChanges = false;
		}

		private void ClearSearchingText()
		{
			SearchingText = string.Empty;
		}

		/// <summary>
		/// Registered as the change callback of SearchingTextProperty, so every new search text,
		/// including the empty string from ClearSearchingText, reaches ChangeFilter.
		/// </summary>
		private static void OnSearchingTextCallback( ChannelsViewModel viewModel, AdvancedPropertyChangedEventArgs e )
		{
			var filter = ( string ) e.NewValue;
			viewModel.ChangeFilter( filter );
		}

		/// <summary>
		/// The filter delegate is swapped only when switching between empty and non-empty text.
		/// Refresh runs every time because OnFilter reads SearchingText at evaluation time, so
		/// changed text needs re-evaluation even when the delegate stays the same. Example: typing
		/// "ca" then "cam" sets the filter once and refreshes twice.
		/// </summary>
		private void ChangeFilter( string filter )
		{
			if ( string.IsNullOrEmpty( filter ) )
			{
				if ( ViewSource.Filter != null )
					ViewSource.Filter = null;
			}
			else
			{
				if ( ViewSource.Filter == null )
					ViewSource.Filter = OnFilter;
			}

			ViewSource.Refresh();
		}

		/// <summary>
		/// Keeps items whose Name contains SearchingText case-insensitively under the current
		/// culture's rules.
		/// </summary>
		private bool OnFilter( object obj )
		{
			var item = obj as TreeObjectViewModel;
			return item != null && CultureInfo.CurrentCulture.CompareInfo.IndexOf( item.Name, SearchingText, CompareOptions.IgnoreCase ) >= 0;
		}

		/// <summary>
		/// Turns a column click into one SortDescription using the stored direction flag for that
		/// column (ascending for an unknown name) and applies it. It then moves that column's entry
		/// to the front of SortPropertyDirections, so the stored list keeps the latest choice
		/// first. Example: with the list [ID desc, Name asc] and IsSortNameAscend false,
		/// Sort("Name") applies Name descending and leaves the list as [Name desc, ID desc].
		/// </summary>
		private void Sort( string propertyName )
		{
			var sortDirection = ListSortDirection.Ascending;
			switch ( propertyName )
			{
				case "ID":
					sortDirection = IsSortChannelAscend ? ListSortDirection.Ascending : ListSortDirection.Descending;
					break;
				case nameof( TreeObjectViewModel.Name ):
					sortDirection = IsSortNameAscend ? ListSortDirection.Ascending : ListSortDirection.Descending;
					break;
			}

			var sort = new SortPropertyDirection(){ PropertyName = propertyName, SortDirection = sortDirection};
			Sort( new List<SortPropertyDirection>() { sort } );
			var index = SortPropertyDirections.FindIndex( x => x.PropertyName == propertyName );
			if ( index < 0 )
			{
				SortPropertyDirections.Insert( 0, new SortPropertyDirection()
				{
					PropertyName = propertyName, SortDirection = sortDirection
				} );
			}
			else
			{
				SortPropertyDirections.RemoveAt( index );
				SortPropertyDirections.Insert( 0, sort );
			}
		}

		/// <summary>
		/// Each requested column that already has a SortDescription is moved to index 0 with the
		/// new direction, making it the primary key; a new column is appended as the
		/// lowest-priority key. Example: descriptions [Name asc, ID asc] and a request for ID desc
		/// give [ID desc, Name asc]. Requests are processed in order, so for columns already
		/// present a later entry ends up ahead of earlier ones.
		/// </summary>
		private void Sort( IEnumerable<SortPropertyDirection> sorts )
		{
			var view = ViewSource;
			SortFoldersAscending = false;
			using ( IEnumerator<SortPropertyDirection> enumerator = sorts.GetEnumerator() )
			{
				while ( enumerator.MoveNext() )
				{
					var sort = enumerator.Current;
					if ( view.SortDescriptions.Any( w => w.PropertyName == sort.PropertyName ) )
					{
						var desc = view.SortDescriptions.FirstOrDefault( p => p.PropertyName == sort.PropertyName );
						var indexOf = view.SortDescriptions.IndexOf(desc);
						view.SortDescriptions.RemoveAt( indexOf );
						view.SortDescriptions.Insert( 0, new SortDescription( sort.PropertyName, sort.SortDirection ) );
					}
					else
					{
						view.SortDescriptions.Add( new SortDescription( sort.PropertyName, sort.SortDirection ) );
					}
				}
			}

			view.Refresh();
		}
		
		/// <summary>
		/// Looks the marker up in the model and makes that item current in the view; ViewSource
		/// must implement ICurrentManager, or the cast throws InvalidCastException.
		/// </summary>
		public void SelectChannel( Marker marker )
		{
			var item = Model.FindChannel( marker );
			( ( ICurrentManager ) ViewSource ).SetCurrent( item );
		}
		#endregion
		
		#region <<<---Overrides--->>>

		/// <summary>
		/// Disposes the model and destroys the preview player before the base close runs.
		/// </summary>
		protected override Task CloseAsync()
		{
			Model.Dispose();
			SinglePlayerViewModel?.Destroy();
			SinglePlayerViewModel = null;
			return base.CloseAsync();
		}

		#endregion

		/// <summary>
		/// Accepts, as a move, only the four payload types handled by Drop; any other data is
		/// refused.
		/// </summary>
		void IDropTarget.DragOver( IDropInfo dropInfo )
		{
			var data = dropInfo.Data;
			if ( ( data is PinDragInfo )
				 || ( data is SensorDragInfo )
				 || ( data is VideoCellBaseViewModel )
				 || (data is IServerChannel))
			{
				dropInfo.Effects = DragDropEffects.Move;
				return;
			}

			dropInfo.Effects = DragDropEffects.None;
		}

		/// <summary>
		/// Dispatches by payload type, and the first match wins. Video cells and channels are
		/// handed to subscribers through events, while pins and sensors are only removed from their
		/// drag source, so dropping them on the tree takes them out of wherever they came from.
		/// </summary>
		void IDropTarget.Drop( IDropInfo dropInfo )
		{
			var data = dropInfo.Data;
			if ( data is VideoCellBaseViewModel vm )
			{
				VideoCellVmDropped?.Invoke( this, vm );
				return;
			}

			if ( data is PinDragInfo pinDragInfo )
			{
				pinDragInfo.RemoveFromSource();
				return;
			}

			if ( data is SensorDragInfo sensorDragInfo )
			{
				sensorDragInfo.RemoveFromSource();
				return;
			}

			if ( data is IServerChannel channel )
			{
				ChannelDropped?.Invoke( this, channel );
				return;
			}
		}

		#region Property registrations

		/// <summary>
		/// The empty default and OnSearchingTextCallback make every text change refilter the view.
		/// </summary>
		public static readonly PropertyData SearchingTextProperty =
			RegisterProperty<ChannelsViewModel, string>( x => x.SearchingText, string.Empty, OnSearchingTextCallback );

		public static readonly PropertyData TreeObjectModelProperty =
			RegisterProperty<ChannelsViewModel, IChannelTree>( x => x.Model );

		public static readonly PropertyData TreeDataSourceProperty =
			RegisterProperty<ChannelsViewModel, ReadOnlyObservableCollection<TreeObjectViewModel>>( x => x.TreeDataSource );

		public static readonly PropertyData SelectedItemProperty =
			RegisterProperty<ChannelsViewModel, TreeObjectViewModel>( x => x.SelectedItem );

		public static readonly PropertyData ChannelsCountProperty =
			RegisterProperty<ChannelsViewModel, int>( x => x.ChannelsCount );

		public static readonly PropertyData ChannelConnectCommandProperty =
			RegisterProperty<ChannelsViewModel, Command<IServerChannel>>( x => x.ChannelConnectCommand );

		public static readonly PropertyData PinConnectCommandProperty =
			RegisterProperty<ChannelsViewModel, Command<ICameraPin>>( x => x.PinConnectCommand );

		public static readonly PropertyData ChannelDisconnectCommandProperty =
			RegisterProperty<ChannelsViewModel, Command<IServerChannel>>( x => x.ChannelDisconnectCommand );

		public static readonly PropertyData CreateAppropriateViewCommandProperty =
			RegisterProperty<ChannelsViewModel, Command<FolderStateInfo>>( x => x.CreateAppropriateViewCommand );

		public static readonly PropertyData AddFolderToViewCommandProperty =
			RegisterProperty<ChannelsViewModel, Command<FolderStateInfo>>( x => x.AddFolderToViewCommand );

		public static readonly PropertyData SearchSelectedItemProperty =
			RegisterProperty<ChannelsViewModel, SearchResultViewModel>( x => x.SearchSelectedItem );

		public static readonly PropertyData SearchDataSourceProperty =
			RegisterProperty<ChannelsViewModel, ReadOnlyObservableCollection<SearchResultViewModel>>( x => x.SearchDataSource );

		public static readonly PropertyData SearchSelectedIndexProperty =
			RegisterProperty<ChannelsViewModel, int>( x => x.SearchSelectedIndex );

		/// <summary>
		/// Defaults to true until the first Sort call.
		/// </summary>
		public static readonly PropertyData SortFoldersAscendingProperty =
			RegisterProperty<ChannelsViewModel, bool>( x => x.SortFoldersAscending, true );

		public static readonly PropertyData SinglePlayerViewModelProperty =
			RegisterProperty<ChannelsViewModel, SingleRealtimePlayerViewModel>( x => x.SinglePlayerViewModel );

		public static readonly PropertyData SortPropertyDirectionsProperty =
			RegisterProperty<ChannelsViewModel, List<SortPropertyDirection>>( x => x.SortPropertyDirections );

		/// <summary>
		/// Both direction flags default to true, so a column with no stored entry sorts ascending.
		/// </summary>
		public static readonly PropertyData IsSortChannelAscendProperty =
			RegisterProperty<ChannelsViewModel, bool>( x => x.IsSortChannelAscend, true );

		public static readonly PropertyData IsSortNameAscendProperty =
			RegisterProperty<ChannelsViewModel, bool>( x => x.IsSortNameAscend, true );

		#endregion
	}

	/// <summary>
	/// Orders values by the length of their string form, longer first; values of equal length are
	/// compared by casting both to int and subtracting. Example: 100 against 25 returns -1, so 100
	/// comes first; 12 against 34 returns -22, so 12 comes first.
	/// </summary>
	public class CustomSorter : IComparer
	{
		public int Compare(object x, object y)
		{
			int lenX = x.ToString().Length;
			int lenY = y.ToString().Length;

			if (lenX < lenY) return 1;

			if (lenX > lenY) return -1;

			return (int)x - (int)y;
		}
	}
}
