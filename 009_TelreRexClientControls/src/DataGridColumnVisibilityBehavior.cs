/*
 * Attaches to a DataGrid and keeps a list of ColumnSetting entries (id, visibility, display index)
 * in step with the grid's columns. Columns are matched to entries by the attached Id. When
 * ColumnsSettings is assigned a non-null value, LoadDataGridState applies the stored index and
 * visibility, and columns without an entry fall back to DefaultHide. Toggling through
 * VisibilityChangeCommand and reordering columns write the current state back through
 * SaveDataGridState. An attached Visibility on a column overrides both the stored and the default
 * visibility. ResetColumns forces a relayout after rows load or visibility changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.Client.Controls;

/// <summary>
/// Behavior for storing user visible columns
/// </summary>
public class DataGridColumnVisibilityBehavior : Behavior<DataGrid>
{
	/// <summary>
	/// Command that toggles the visibility of a column.
	/// </summary>
	public static ICommand VisibilityChangeCommand { get; } = new RoutedCommand("VisibilityChange", typeof(DataGridColumnVisibilityBehavior));

	/// <summary>
	/// Identifies the <see cref="Id"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty IdProperty = DependencyProperty.RegisterAttached(
		"Id",
		typeof(string),
		typeof(DataGridColumnVisibilityBehavior),
		new PropertyMetadata(null));
	/// <summary>
	/// Gets identifier.
	/// </summary>
	public static string GetId(DependencyObject obj)
	{
		return (string)obj.GetValue(IdProperty);
	}
	/// <summary>
	/// Sets identifier.
	/// </summary>
	public static void SetId(DependencyObject obj, string value)
	{
		obj.SetValue(IdProperty, value);
	}

	/// <summary>
	/// Identifies the <see cref="DefaultHide"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty DefaultHideProperty = DependencyProperty.RegisterAttached(
		"DefaultHide",
		typeof(bool),
		typeof(DataGridColumnVisibilityBehavior),
		new PropertyMetadata(false));
	/// <summary>
	/// Gets the default hide.
	/// </summary>
	public static bool GetDefaultHide(DependencyObject obj)
	{
		return (bool)obj.GetValue(DefaultHideProperty);
	}
	/// <summary>
	/// Sets the default hide.
	/// </summary>
	public static void SetDefaultHide(DependencyObject obj, bool value)
	{
		obj.SetValue(DefaultHideProperty, value);
	}

	/// <summary>
	/// Identifies the <see cref="CanHide"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty CanHideProperty = DependencyProperty.RegisterAttached(
		"CanHide",
		typeof(bool),
		typeof(DataGridColumnVisibilityBehavior),
		new PropertyMetadata(false));
	/// <summary>
	/// Gets can hide.
	/// </summary>
	public static bool GetCanHide(DependencyObject obj)
	{
		return (bool)obj.GetValue(CanHideProperty);
	}
	/// <summary>
	/// Sets can hide.
	/// </summary>
	public static void SetCanHide(DependencyObject obj, bool value)
	{
		obj.SetValue(CanHideProperty, value);
	}

	/// <summary>
	/// Identifies the <see cref="Name"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty NameProperty = DependencyProperty.RegisterAttached(
		"Name",
		typeof(string),
		typeof(DataGridColumnVisibilityBehavior),
		new PropertyMetadata(null));
	/// <summary>
	/// Gets name.
	/// </summary>
	public static string GetName(DependencyObject obj)
	{
		return (string)obj.GetValue(NameProperty);
	}
	/// <summary>
	/// Sets name.
	/// </summary>
	public static void SetName(DependencyObject obj, string value)
	{
		obj.SetValue(NameProperty, value);
	}

	/// <summary>
	/// Identifies the <see cref="ColumnsSettings"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty ColumnsSettingsProperty = DependencyProperty.Register(
		"ColumnsSettings",
		typeof(ObservableCollection<ColumnSetting>),
		typeof(DataGridColumnVisibilityBehavior),
		new PropertyMetadata(null, ColumnsSettingsPropertyChanged));
	/// <summary>
	/// Gets or sets the columns settings.
	/// </summary>
	public ObservableCollection<ColumnSetting> ColumnsSettings
	{
		get => (ObservableCollection<ColumnSetting>)GetValue(ColumnsSettingsProperty);
		set => SetValue(ColumnsSettingsProperty, value);
	}

	/// <summary>
	/// Identifies the <see cref="IsMouseColumnOver"/> dependency property.
	/// </summary>
	public static readonly DependencyProperty IsMouseColumnOverProperty = DependencyProperty.RegisterAttached(
		"IsMouseColumnOver",
		typeof(bool),
		typeof(DataGridColumnVisibilityBehavior),
		new PropertyMetadata(false, IsMouseColumnOverChanged));
	/// <summary>
	/// Sets the is mouse column over.
	/// </summary>
	/// <param name="obj">The object.</param>
	/// <param name="value">if set to <c>true</c> [value].</param>
	public static void SetIsMouseColumnOver(DependencyObject obj, bool value)
	{
		obj.SetValue(IsMouseColumnOverProperty, value);
	}
	/// <summary>
	/// Gets the is mouse column over.
	/// </summary>
	/// <param name="obj">The object.</param>
	/// <returns><c>true</c> if condition met, <c>false</c> otherwise.</returns>
	public static bool GetIsMouseColumnOver(DependencyObject obj)
	{
		return (bool)obj.GetValue(IsMouseColumnOverProperty);
	}

	/// <summary>
	/// Identifies the <see cref="Visibility"/> dependency
	/// </summary>
	public static readonly DependencyProperty VisibilityProperty = DependencyProperty.RegisterAttached(
		"Visibility",
		typeof(Visibility?),
		typeof(DataGridColumnVisibilityBehavior),
		new PropertyMetadata(null, PropertyChangedCallback));
	/// <summary>
	/// Gets the visibility.
	/// </summary>
	public static Visibility? GetVisibility(DependencyObject obj)
	{
		return (Visibility?)obj.GetValue(VisibilityProperty);
	}
	/// <summary>
	/// Sets the visibility.
	/// </summary>
	public static void SetVisibility(DependencyObject obj, Visibility? value)
	{
		obj.SetValue(VisibilityProperty, value);
	}

	private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		// Only DataGridColumn targets with a non-null value are changed; setting the attached
		// value back to null leaves the column's current visibility as it is.
		if (d is DataGridColumn column)
		{
			if (e.NewValue is Visibility visibility)
			{
				SetColumnVisibility(column, visibility);
			}
		}
	}

	private static void IsMouseColumnOverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		// Copies a header's value onto the header's own column. A header without a column is
		// ignored.
		if (d is DataGridColumnHeader ch)
		{
			if (e.NewValue is bool value)
			{
				if (ch.Column != null)
				{
					SetIsMouseColumnOver(ch.Column, value);
				}
			}
		}
	}

	private static void ColumnsSettingsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		// Assigning null does not touch the columns; their current state stays.
		if (d is DataGridColumnVisibilityBehavior that && e.NewValue != null)
		{
			that.LoadDataGridState();
		}
	}

	protected override void OnAttached()
	{
		this.AssociatedObject.CommandBindings.Add(new CommandBinding(VisibilityChangeCommand, OnMenuItemColumnVisibilityClick));
		this.AssociatedObject.LoadingRow += AssociatedObject_LoadingRow;
		this.AssociatedObject.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
		// handledEventsToo is true, so OnCommandExecute still runs after the CommandBinding has
		// marked the command handled.
		this.AssociatedObject.AddHandler(CommandManager.ExecutedEvent, new ExecutedRoutedEventHandler(OnCommandExecute), true);
		this.AssociatedObject.Sorting += AssociatedObject_Sorting;
		this.AssociatedObject.ColumnReordered += AssociatedObject_ColumnReordered;
	}

	private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
	{
		var x = AssociatedObject.ItemContainerGenerator.Status;
	}

	private void AssociatedObject_ColumnReordered(object sender, DataGridColumnEventArgs e)
	{
		// Saving first captures the new DisplayIndex values, and the load then reapplies them
		// together with the visibility rules.
		SaveDataGridState();
		LoadDataGridState();
	}

	private void AssociatedObject_Sorting(object sender, DataGridSortingEventArgs e)
	{
		UpdateSortGlyphs(e.Column);
	}

	private void UpdateSortGlyphs(DataGridColumn sortColumn)
	{
		var view = AssociatedObject.Items.SortDescriptions;

		foreach (var column in AssociatedObject.Columns)
		{
			// Sorting fires before the grid flips the clicked column's direction, so the opposite
			// of its current direction is what it is about to show. E.g. with the clicked column
			// now Ascending, other columns sharing its SortMemberPath get Descending.
			if (sortColumn != column && sortColumn.SortMemberPath == column.SortMemberPath)
			{
				column.SortDirection = sortColumn.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
			}
		}
	}

	private void OnCommandExecute(object sender, ExecutedRoutedEventArgs e)
	{
		// Runs only for the visibility command and only once a handler has marked it handled, so
		// widths are reset after the toggle.
		if (e.Command == VisibilityChangeCommand && e.Handled)
		{
			ResetColumns();
		}
	}

	private void AssociatedObject_LoadingRow(object sender, DataGridRowEventArgs e)
	{
		ResetColumns();
	}

	private void ResetColumns()
	{
		// Before the row containers are generated, nothing is measured.
		if (this.AssociatedObject.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
			return;

		var cnt = this.AssociatedObject.Columns.Count;
		var widths = new DataGridLength[cnt];
		for (int i = 0; i < cnt; i++)
		{
			var col = this.AssociatedObject.Columns[i];
			widths[i] = col.Width;
			// Each width is saved and set to Auto, UpdateLayout measures the grid at those widths,
			// and the saved widths are then restored. Star or fixed columns thus get a remeasure
			// pass without changing their width settings.
			col.Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
		}
		this.AssociatedObject.UpdateLayout();
		for (int i = 0; i < cnt; i++)
		{
			this.AssociatedObject.Columns[i].Width = widths[i];
		}
	}

	private void OnMenuItemColumnVisibilityClick(object sender, ExecutedRoutedEventArgs e)
	{
		if (e.Parameter == null)
		{
			return;
		}

		// The parameter is expected to be a MenuItem whose attached Id equals the attached Id of
		// one column.
		var item = (MenuItem)e.Parameter;
		var id = GetId(item);
		var theColumn = this.AssociatedObject.Columns.FirstOrDefault(p => GetId(p) == id);
		// A Visible column becomes Collapsed; a Hidden or Collapsed column becomes Visible.
		theColumn.Visibility = theColumn.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
		// Saving after the toggle records the new visibility in ColumnsSettings before the
		// relayout.
		SaveDataGridState();
		ResetColumns();
	}

	private void LoadDataGridState()
	{
		if (this.ColumnsSettings == null)
		{
			return;
		}

		// ToDictionary throws on duplicate Ids. Entries without an Id are skipped.
		var settings = this.ColumnsSettings.Where(p => p.Id != null).ToDictionary(p => p.Id);
		// The column count is the exclusive upper bound for stored indices. E.g. with 5 columns, a
		// stored Index of 5 or -1 fails CheckRange, and that column is left unchanged.
		var index = this.AssociatedObject.Columns.Count;

		foreach (var column in this.AssociatedObject.Columns)
		{
			var id = GetId(column);
			if (id != null && settings.TryGetValue(id, out ColumnSetting setting))
			{
				if (CheckRange(setting, index))
				{
					SetColumnSettings(column, setting);
				}
			}
			else
			{
				// Columns with no Id, or with no stored entry, get the default visibility, and
				// their display index is kept.
				SetDefaultColumnSettings(column);
			}
		}
	}

	private bool CheckRange(ColumnSetting setting, int columnsCount)
	{
		return setting.Index < columnsCount && setting.Index >= 0;
	}

	private void SaveDataGridState()
	{
		if (this.ColumnsSettings == null)
		{
			// The new collection is filled before it is assigned, so the load raised by
			// ColumnsSettingsPropertyChanged applies the current column state.
			this.ColumnsSettings = new ObservableCollection<ColumnSetting>(this.AssociatedObject.Columns.Select(GetColumnSettings));
			return;
		}
		else
		{
			// The existing collection is refilled in place. This does not change the property
			// value, so ColumnsSettingsPropertyChanged does not reload.
			this.ColumnsSettings.Clear();
		}

		foreach (var column in this.AssociatedObject.Columns)
		{
			var settings = GetColumnSettings(column);
			this.ColumnsSettings.Add(settings);
		}
	}

	private static ColumnSetting GetColumnSettings(DataGridColumn column)
	{
		// IsVisible is true only for Visible, so a Hidden column is stored as not visible.
		return new ColumnSetting
		{
			Id = GetId(column),
			IsVisible = column.Visibility == Visibility.Visible,
			Index = column.DisplayIndex
		};
	}

	private static void SetColumnSettings(DataGridColumn column, ColumnSetting setting)
	{
		var canHide = GetCanHide(column);

		if (column.DisplayIndex != setting.Index)
		{
			// When a DisplayIndex changes, the grid renumbers the other columns' display indices,
			// so each column's applied index can shift as later columns are set.
			column.DisplayIndex = setting.Index;
		}

		// Order of precedence: the attached Visibility, then Collapsed only when the stored entry
		// is not visible and CanHide is set, otherwise Visible. E.g. IsVisible false with CanHide
		// false gives Visible.
		var desiredVisibility = GetVisibility(column) ??
								(!setting.IsVisible && canHide
									? Visibility.Collapsed
									: Visibility.Visible);
		SetColumnVisibility(column, desiredVisibility);
	}

	private static void SetDefaultColumnSettings(DataGridColumn column)
	{
		var defaultHide = GetDefaultHide(column);

		// The attached Visibility wins; otherwise DefaultHide picks Collapsed or Visible.
		var desiredVisibility = GetVisibility(column) ??
								(defaultHide
									? Visibility.Collapsed
									: Visibility.Visible);
		SetColumnVisibility(column, desiredVisibility);
	}

	private static void SetColumnVisibility(DataGridColumn column, Visibility desiredVisibility)
	{
		if (column.Visibility != desiredVisibility)
		{
			column.Visibility = desiredVisibility;
		}
	}
}
