/*
 * Shows the items of ItemsSource on a Panel built from the ItemsPanel template, with one
 * ContentPresenter per item whose template comes from ItemTemplate or ItemTemplateSelector.
 * Setting ItemsSource rebuilds the panel's children. For a collection that raises change
 * notifications, the control subscribes and mirrors Add, Remove, Replace, Move and Reset on the
 * panel by index. A removed container is cached under its item until the dispatcher reaches Loaded
 * priority, so an item re-added before then gets its old container back. Items appear only once a
 * Panel exists: FillItems does nothing while Panel is null, and ChangePanel fills the panel when
 * it is first set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace TelreRex.Client.Controls;

/// <summary>Контрол, выводящий элементы коллекции на панель</summary>
public class ControlsLivesMatter : Control
{
/// <summary>Свойство хранит элементы коллекции</summary>
public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
	"ItemsSource", typeof(IEnumerable), typeof(ControlsLivesMatter), new PropertyMetadata(null, OnItemsSourceChanged));
/// <summary>Шаблон для заполнения панели</summary>
public static readonly DependencyProperty PanelTemplateProperty = DependencyProperty.Register(
	"ItemsPanel", typeof(ItemsPanelTemplate), typeof(ControlsLivesMatter), new PropertyMetadata(null, OnChanged));
/// <summary>Панель, куда помещать элементы</summary>
public static readonly DependencyProperty PanelProperty = DependencyProperty.Register(
	"Panel", typeof(Panel), typeof(ControlsLivesMatter), new PropertyMetadata(null));
/// <summary>Шаблон используемый для элемента списка</summary>
public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(
	"ItemTemplate", typeof(DataTemplate), typeof(ControlsLivesMatter), new PropertyMetadata(null));
/// <summary>Свойство хранит селектор шаблона</summary>
public static readonly DependencyProperty ItemTemplateSelectorProperty = DependencyProperty.Register(
	"ItemTemplateSelector", typeof(DataTemplateSelector), typeof(ControlsLivesMatter), new PropertyMetadata(null));

static ControlsLivesMatter()
{
	// Makes the theme style for this control be looked up by this type rather than by Control.
	DefaultStyleKeyProperty.OverrideMetadata(typeof(ControlsLivesMatter),
		new FrameworkPropertyMetadata(typeof(ControlsLivesMatter)));
}
/// <summary>cozdaet objekt klassa</summary>
public ControlsLivesMatter()
{
}

/// <summary>
/// Maps an item to the container removed for it by a Remove notification. A later Add of the same
/// item reuses that container. A second removal of the same item overwrites the entry.
/// </summary>
readonly IDictionary<object, FrameworkElement> _deleted = new Dictionary<object, FrameworkElement>();

#region Properties

private IEnumerable GetLogicalChildren()
{
	if (Panel != null)
	{
		yield return Panel;
	}
}
/// <summary>
/// Only Panel is reported as a logical child, matching the AddLogicalChild call in ChangePanel.
/// </summary>
protected override IEnumerator LogicalChildren => GetLogicalChildren().GetEnumerator();

/// <summary>Представляем обойстройства зависимости DP ItemsSourceProperty</summary>
public IEnumerable ItemsSource
{
	get => (IEnumerable)GetValue(ItemsSourceProperty);
	set => SetValue(ItemsSourceProperty, value);
}
/// <summary>Отслеживая изменения добавляем и удаляем элементы с панели интерфейса</summary>
private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
{
	if (d is ControlsLivesMatter that)
	{
		if (e.OldValue != null)
		{
			if (e.OldValue is INotifyCollectionChanged incc)
			{
				// Detaching from the old collection stops its later changes from editing this
				// control's panel.
				that.Unsubscribe(incc);
			}
		}

		if (e.NewValue != null)
		{
			if (e.NewValue is INotifyCollectionChanged incc)
			{
				that.Subscribe(incc);
			}

			if (e.NewValue is IEnumerable sourceList)
			{
				// Any non-null IEnumerable is rendered, even one without change notifications;
				// such a collection is only shown again on the next ItemsSource change.
				that.FillItems(sourceList);
			}
		}
	}
}

/// <summary>Заполнение элементов интерфейса элементов коллекции</summary>
/// <param name="sourceList">Коллекция</param>
private void FillItems(IEnumerable sourceList)
{
	if (Panel == null)
	{
		return;
	}

	// Clearing first makes a new source replace the old children instead of adding to them.
	Panel.Children.Clear();
	if (sourceList == null)
	{
		return;
	}

	foreach (var item in sourceList)
	{
		var container = GetItemContainerGenerator(item);
		Panel.Children.Add(container);
		ConfigureItemContainer(container, item);
	}
}

private void Subscribe(INotifyCollectionChanged incc)
{
	incc.CollectionChanged += Incc_CollectionChanged;
}
private void Unsubscribe(INotifyCollectionChanged incc)
{
	incc.CollectionChanged -= Incc_CollectionChanged;
}

private void Incc_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
{
	switch (e.Action)
	{
		case NotifyCollectionChangedAction.Add:
	{
		FrameworkElement container;
		// Only NewItems[0] is placed. A container cached for that item by an earlier Remove is
		// taken back out of the cache and reused. A null item skips the cache lookup.
		if (e.NewItems[0] != null && this._deleted.TryGetValue(e.NewItems[0], out container))
		{
			this._deleted.Remove(e.NewItems[0]);
		}
		else
		{
			container = this.GetItemContainerGenerator(e.NewItems[0]);
		}

		// Inserting at NewStartingIndex relies on the panel's children being in the same order as
		// the collection.
		this.Panel.Children.Insert(e.NewStartingIndex, container);
		this.ConfigureItemContainer(container, e.NewItems[0]);
		break;
	}
		case NotifyCollectionChangedAction.Remove:
		{
			// ConfigureItemContainer set this container's DataContext to the item, so the
			// DataContext is the key under which the removed container is cached.
			var container = (FrameworkElement)this.Panel.Children[e.OldStartingIndex];
			if (container.DataContext != null)
				this._deleted[container.DataContext] = container;
			this.Panel.Children.RemoveAt(e.OldStartingIndex);
			// The cache is cleared later, at Loaded priority, so an Add raised before then can
			// still reuse the container.
			Dispatcher.BeginInvoke(new Action(this.ClearCachedItems), System.Windows.Threading.DispatcherPriority.Loaded, new object[0]);
			break;
		}
		case NotifyCollectionChangedAction.Replace:
		{
			var item = e.NewItems[0];
			var container = this.GetItemContainerGenerator(item);
			// Replace always builds a fresh container; the old one is not cached.
			this.Panel.Children[e.NewStartingIndex] = container;
			this.ConfigureItemContainer(container, item);
			break;
		}

		case NotifyCollectionChangedAction.Move:
		{
			// The moved item's container is found by comparing DataContext references. It is then
			// taken out at the old index and put back at the new one.
			var container = this.GetExistContainer(e.NewItems[0]);
			this.Panel.Children.RemoveAt(e.OldStartingIndex);
			this.Panel.Children.Insert(e.NewStartingIndex, container);

			break;
		}
		case NotifyCollectionChangedAction.Reset:
		{
			// Reset rebuilds every child from the current ItemsSource.
			this.FillItems(this.ItemsSource);
			break;
		}
		default:
			break;
	}
}

private void ClearCachedItems()
{
	this._deleted.Clear();
}

/// <summary>
/// Scans the panel's children in order and compares DataContext with == on object, so only the same
/// instance matches. It throws ArgumentOutOfRangeException when no child holds the item.
/// </summary>
public FrameworkElement GetExistContainer(object item)
{
	foreach (FrameworkElement container in this.Panel.Children)
	{
		if (container.DataContext == item)
		{
			return container;
		}
	}

	throw new ArgumentOutOfRangeException("item");
}
#endregion

#region VisualChanging

/// <summary>Шаблон для заполнения панели</summary>
public ItemsPanelTemplate ItemsPanel
{
	get => (ItemsPanelTemplate)GetValue(PanelTemplateProperty);
	set => SetValue(PanelTemplateProperty, value);
}
/// <summary>Смена шаблона ячеек списка</summary>
private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
{
	if (d is ControlsLivesMatter that)
	{
		// LoadContent creates a new panel instance from the template. Children are added by this
		// control, so the panel is not marked as an items host.
		var newPanel = (Panel)((ItemsPanelTemplate)e.NewValue).LoadContent();
		newPanel.IsItemsHost = false;
		that.ChangePanel(newPanel);
	}
}
/// <summary>Смена панели вывода элементов</summary>
/// <param name="panel">Новая панель</param>
private void ChangePanel(Panel panel)
{
	// The panel is stored and filled only while no Panel is set. AddLogicalChild then registers
	// whatever Panel currently holds.
	if (Panel == null)
	{
		Panel = panel;
		FillItems(ItemsSource);
	}

	AddLogicalChild(Panel);
}

/// <summary>Панель, куда помещать элементы</summary>
public Panel Panel
{
	get => (Panel)GetValue(PanelProperty);
	set => SetValue(PanelProperty, value);
}
/// <summary>Шаблон используемый для элемента списка</summary>
public DataTemplate ItemTemplate
{
	get => (DataTemplate)GetValue(ItemTemplateProperty);
	set => SetValue(ItemTemplateProperty, value);
}
/// <summary>Селектор шаблонов</summary>
public DataTemplateSelector ItemTemplateSelector
{
	get => (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty);
	set => SetValue(ItemTemplateSelectorProperty, value);
}


#endregion
#region Visual Item

/// <summary>
/// Factory for item containers that derived controls can override. Containers other than
/// ContentPresenter only receive DataContext and the name scope.
/// </summary>
protected virtual FrameworkElement GetItemContainerGenerator(object item)
{
	return new ContentPresenter();
}
private void ConfigureItemContainer(FrameworkElement element, object item)
{
	element.DataContext = item;
	if (element is ContentPresenter pres)
	{
		pres.Content = item;
		// The OneWay bindings to this control pass later changes of ItemTemplate or
		// ItemTemplateSelector on to presenters that already exist.
		pres.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding(){
			Source = this, 
			Path = new PropertyPath(ItemTemplateProperty), 
			Mode = BindingMode.OneWay});
		pres.SetBinding(ContentPresenter.ContentTemplateSelectorProperty, new Binding(){
			Source = this, 
			Path = new PropertyPath(ItemTemplateSelectorProperty), 
			Mode = BindingMode.OneWay});
	}
	// The container receives the name scope of this control's nearest ancestor that has one, or
	// null when none is found.
	var ns = FindNameScope(this);
	element.SetValue(NameScope.NameScopeProperty, ns);

	element.Loaded += this.Container_Loaded;
	element.Unloaded += this.Container_Unloaded;
}
/// <summary>
/// The walk starts at fe's Parent, so fe's own name scope is never returned.
/// </summary>
private static INameScope FindNameScope(FrameworkElement fe)
{
	while (fe != null)
	{
		fe = fe.Parent as FrameworkElement;
		if (fe != null)
		{
			var ns = NameScope.GetNameScope(fe);
			if (ns != null)
			{
				return ns;
			}
		}
	}

	return null;
}
private void Container_Unloaded(object sender, RoutedEventArgs e)
{
}
private void Container_Loaded(object sender, RoutedEventArgs e)
{
}

#endregion
}
