/*
 * Copies `RealValue` into `ProxiedValue` each time `RealValue` changes, giving a one-way link
 * between two bindings.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior;

public class ProxyBehavior : Behavior<FrameworkElement>
{
	public object RealValue
	{
		get => this.GetValue(RealValueProperty);
		set => this.SetValue(RealValueProperty, value);
	}

	public object ProxiedValue
	{
		get => this.GetValue(ProxiedValueProperty);
		set => this.SetValue(ProxiedValueProperty, value);
	}

	public static readonly DependencyProperty RealValueProperty =
		DependencyProperty.Register("RealValue", typeof(object), typeof(ProxyBehavior),
			new PropertyMetadata(null, OnRealValueChanged));
	public static readonly DependencyProperty ProxiedValueProperty =
		DependencyProperty.Register("ProxiedValue", typeof(object), typeof(ProxyBehavior));
	/// <summary>
	/// The static change callback forwards to the instance method. If `RealValue` is never set, no
	/// change fires and `ProxiedValue` keeps its own default of null.
	/// </summary>
	private static void OnRealValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is ProxyBehavior proxy)
		{
			proxy.OnRealValueChanged(e);
		}
	}

	private void OnRealValueChanged(DependencyPropertyChangedEventArgs e)
	{
		this.ProxiedValue = this.RealValue;
	}
}
