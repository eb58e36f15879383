using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Shell;
using System.Xaml;
using TelreRex.ObjectMap.ViewModels;
using TelreRex.UICommon.Helpers;

namespace TelreRex.ObjectMap.Views
{
	/// <summary>
	/// Логика взаимодействия для SelectedMapView.xaml
	/// </summary>
	public class SelectedMapView : UserControl, IComponentConnector
	{
		internal SelectedMapView Control;

		internal Grid ParentGrid;

		internal TelreRex.UICommon.ZoomBorder ZoomBorder;

		private bool _contentLoaded;

		public SelectedMapView()
		{
			InitializeComponent();
		}

		private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			SelectedMapViewModel selectedMapViewModel = Control.DataContext as SelectedMapViewModel;
			if (selectedMapViewModel == null)
			{
				return;
			}
			UserControl userControl = (UserControl)sender;
			int index = selectedMapViewModel.CamerasVM.IndexOf((ObjectMapCameraViewModel)userControl.DataContext);
			if (index != -1)
			{
				ObjectMapElementViewModel objectMapElementViewModel = (ObjectMapElementViewModel)userControl.DataContext;
				selectedMapViewModel.SelectElement(objectMapElementViewModel.Element);
				selectedMapViewModel.CamerasVM.Move(index, selectedMapViewModel.CamerasVM.Count - 1);
			}
		}

		private void ParentGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			SelectedMapViewModel selectedMapViewModel = DataContext as SelectedMapViewModel;
			if (selectedMapViewModel != null && e.OriginalSource is Image)
			{
				selectedMapViewModel.RemoveAllSelectionsCommand.Execute(null);
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
		public void InitializeComponent()
		{
			if (_contentLoaded)
			{
				return;
			}
			_contentLoaded = true;
			Uri resourceLocator = new Uri("/TelreRex.ObjectMap;component/views/selectedmapview.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 1:
					Control = (SelectedMapView)target;
					break;
				case 2:
					ParentGrid = (Grid)target;
					ParentGrid.PreviewMouseLeftButtonDown += ParentGrid_PreviewMouseLeftButtonDown;
					break;
				case 3:
					ZoomBorder = (TelreRex.UICommon.ZoomBorder)target;
					break;
				default:
					_contentLoaded = true;
					break;
			}
		}
	}
}
