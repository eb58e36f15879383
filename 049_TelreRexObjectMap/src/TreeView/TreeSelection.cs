using System.Windows;

namespace TelreRex.Client.Controls.TreeView
{
	/// <summary>
	/// Hands a WPF tree's selection to the ISelectedTreeItemOwner that is its DataContext
	/// (TreeSelection.IsEnabled="True" on the tree).
	/// </summary>
	public static class TreeSelection
	{
		public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
			"IsEnabled", typeof(bool), typeof(TreeSelection), new PropertyMetadata(false, OnIsEnabledChanged));

		public static bool GetIsEnabled(DependencyObject element) => (bool)element.GetValue(IsEnabledProperty);

		public static void SetIsEnabled(DependencyObject element, bool value) => element.SetValue(IsEnabledProperty, value);

		private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not System.Windows.Controls.TreeView tree)
				return;
			tree.SelectedItemChanged -= OnSelectedItemChanged;
			if ((bool)e.NewValue)
				tree.SelectedItemChanged += OnSelectedItemChanged;
		}

		private static void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			if (((FrameworkElement)sender).DataContext is ISelectedTreeItemOwner owner && e.NewValue is TreeItem item)
				owner.SelectedItem = item;
		}
	}
}
