/*
 * Code-behind for a map view that hosts one floating camera window (CameraAdornerView) inside
 * ParentGrid and places it by its Margin. A click on the grid or on a camera button places the
 * window at the mouse point, and the root view model is asked to show the chosen camera. The
 * window then reports Loaded, size, expand, drag and close events back here. State shared by all
 * handlers: NowPosition (top-left offset), PreviosPosition (where a collapse returns), AdornerSize
 * with its relative copies, _previouslySize and _currentAdorner. FrameworkElement_OnLoaded must
 * run before grid resizes can move the window, and CameraAdornerView_OnClosed undoes what it set
 * up.
 */
using TelreRex.ObjectMap.Helpers;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TelreRex.Client.Controls.TreeView;

namespace TelreRex.ObjectMap.Views
{
    /// <summary>
    /// Логика взаимодействия для ObjectMapView.xaml
    /// </summary>
    public partial class ObjectMapView : Catel.Windows.Controls.UserControl
    {
        #region Constants
        /// <summary>
        /// Lower bound for the floating window's height, before HeaderSize is added in MinSize.
        /// </summary>
        private const double MinWindowHeight = 180;
        private const double MinWindowWidth = 180;
        #endregion

        /// <summary>
        /// The minimum never exceeds the grid itself: on a 150×400 grid it is min(180,150)=150 wide
        /// and min(180+18,400)=198 high.
        /// </summary>
        private Size MinSize => new Size(Math.Min(MinWindowWidth, ParentGrid.ActualWidth), Math.Min(MinWindowHeight + HeaderSize, ParentGrid.ActualHeight));

        #region Properties
        /// <summary>
        /// Top-left offset of the window inside ParentGrid, kept in Left and Top; it is also
        /// assigned to the window's Margin.
        /// </summary>
        private Thickness NowPosition
        {
            get => (Thickness)GetValue(NowPositionProperty);
            // Only assignments through this wrapper refresh RelativeNowPosition; a value set
            // straight through SetValue or a binding skips that step.
            set
            {
                SetValue(NowPositionProperty, value);
                if (ParentGrid.RenderSize.Width >= 0)
                {
                    // Left and Top become fractions of the grid, while Right and Bottom hold the
                    // window size as fractions, not edge distances: grid 800×600, offset
                    // (200,150), size 400×300 gives (0.25, 0.25, 0.5, 0.5).
                    double left = NowPosition.Left / ParentGrid.RenderSize.Width;
                    double right = AdornerSize.Width / ParentGrid.RenderSize.Width;
                    double top = NowPosition.Top / ParentGrid.RenderSize.Height;
                    double bottom = AdornerSize.Height / ParentGrid.RenderSize.Height;
                    RelativeNowPosition = new Thickness(left, top, right, bottom);
                }
            }
        }
        /// <summary>
        /// Every change to this property also sets PreviosPosition to the old value, in
        /// OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty NowPositionProperty =
            DependencyProperty.Register("NowPosition", typeof(Thickness), typeof(ObjectMapView));

        /// <summary>
        /// Proportional copy of NowPosition that ParentGrid_OnSizeChanged multiplies by the new
        /// grid size to keep the window in the same relative place.
        /// </summary>
        private Thickness RelativeNowPosition
        {
            get => (Thickness)GetValue(RelativeNowPositionProperty);
            set
            {
                SetValue(RelativeNowPositionProperty, value);
            }
        }
        public static readonly DependencyProperty RelativeNowPositionProperty =
            DependencyProperty.Register("RelativeNowPosition", typeof(Thickness), typeof(ObjectMapView));

        /// <summary>
        /// Percentage of the grid width that SizeAdorner uses for the window's default side and for
        /// the smallest width or height the resize handlers accept.
        /// </summary>
        public double PercentAdornerWidth
        {
            get => (double)GetValue(PercentAdornerHeightProperty);
            set => SetValue(PercentAdornerHeightProperty, value);
        }
        public static readonly DependencyProperty PercentAdornerHeightProperty =
            DependencyProperty.Register("PercentAdornerWidth", typeof(double), typeof(ObjectMapView));

        /// <summary>
        /// Window size in pixels, written after every resize so the next opened window reuses it.
        /// </summary>
        public Size AdornerSize
        {
            get => (Size)GetValue(AdornerSizeProperty);
            set
            {
                SetValue(AdornerSizeProperty, value);
                // Example: a 400×300 window in an 800×600 grid gives a relative size of 0.5×0.5.
                AdornerRelativeSize = new(AdornerSize.Width / ParentGrid.RenderSize.Width, AdornerSize.Height / ParentGrid.RenderSize.Height);
            }
        }
        public static readonly DependencyProperty AdornerSizeProperty =
            DependencyProperty.Register("AdornerSize", typeof(Size), typeof(ObjectMapView));


        public Size AdornerRelativeSize
        {
            get => (Size)GetValue(AdornerRelativeSizeProperty);
            set => SetValue(AdornerRelativeSizeProperty, value);
        }
        public static readonly DependencyProperty AdornerRelativeSizeProperty =
            DependencyProperty.Register("AdornerRelativeSize", typeof(Size), typeof(ObjectMapView));


        /// <summary>
        /// Mirrors the window's Expand flag, so a window loaded later starts expanded or not in the
        /// same way; while true, dragging does not move it.
        /// </summary>
        public bool IsExpand
        {
            get => (bool)GetValue(IsExpandProperty);
            set => SetValue(IsExpandProperty, value);
        }
        public static readonly DependencyProperty IsExpandProperty =
            DependencyProperty.Register("IsExpand", typeof(bool), typeof(ObjectMapView));

        /// <summary>
        /// Offset that collapsing returns to; OnPropertyChanged keeps it at the value NowPosition
        /// had before its latest change.
        /// </summary>
        private Thickness PreviosPosition
        {
            get => (Thickness)GetValue(PreviosPositionProperty);
            set => SetValue(PreviosPositionProperty, value); 
        }
        public static readonly DependencyProperty PreviosPositionProperty =
            DependencyProperty.Register("PreviosPosition", typeof(Thickness), typeof(ObjectMapView));


        /// <summary>
        /// The side is a percentage of the grid width, used for both width and height, and
        /// truncated to whole pixels. On a 1000-wide grid at 30% it is 300×300. On a 500-wide grid
        /// 150 is below the 180 minimum, so MinSize is returned instead.
        /// </summary>
        private Size SizeAdorner
        {
            get
            {
                if ((ParentGrid.ActualWidth / 100) * PercentAdornerWidth < MinSize.Width)
                {
                    return new Size(MinSize.Width, MinSize.Height);
                }
                var width = (int)(ParentGrid.ActualWidth / 100 * PercentAdornerWidth);
                return new Size(width, width);
            }
        }
        /// <summary>
        /// Added to MinWindowHeight so the minimum height leaves room for the window's header
        /// strip.
        /// </summary>
        private const double HeaderSize = 18;
        #endregion

        #region Fields
        /// <summary>
        /// The open camera window, set when it loads and cleared when it closes; grid resizes are
        /// ignored while it is null.
        /// </summary>
        private CameraAdornerView _currentAdorner;
        /// <summary>
        /// Window size saved when it expands or is resized, restored when it collapses.
        /// </summary>
        private Size _previouslySize;
        #endregion

        private ObjectMapViewMode ViewMode
        {
            get => (ObjectMapViewMode)GetValue(ViewModeProperty);
            set => SetValue(ViewModeProperty, value);
        }
        public static readonly DependencyProperty ViewModeProperty =
            DependencyProperty.Register("ViewMode", typeof(ObjectMapViewMode), typeof(ObjectMapView));

        public ObjectMapView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hides the current camera through the view model, then computes a new top-left from the
        /// mouse point with the current window size and grid size. PreviosPosition is assigned
        /// after NowPosition, so this explicit value replaces the one OnPropertyChanged sets, and a
        /// later collapse returns here.
        /// </summary>
        private void SetPositionOnAdorner(MouseButtonEventArgs e)
        {
            DeleteAdorner();
            Point mousePosition = e.GetPosition(ParentGrid);
            NowPosition = GeometryHelper.GetPosition(mousePosition, AdornerSize.Width, AdornerSize.Height, ParentGrid.RenderSize);
            PreviosPosition = NowPosition;
        }

        /// <summary>
        /// Refits the open window to a new grid size from RelativeNowPosition. Example: relative
        /// left 0.25 and new width 600 give left 150, leaving 450 to the right, so a 400-wide
        /// window keeps 400. Any exception thrown here is swallowed.
        /// </summary>
        private void ParentGrid_OnSizeChanged(object sender, SizeChangedEventArgs sizeInfo)
        {
            try
            {
                if (_currentAdorner != null)
                {
                    Size currentSizeAdorner = new(AdornerSize.Width, AdornerSize.Height);
                    if(_currentAdorner.Expand)
                    {
                        // An expanded window takes the whole new grid size instead of its stored
                        // size.
                        currentSizeAdorner = new Size(1 * sizeInfo.NewSize.Width, 1 * sizeInfo.NewSize.Height);
                    }

                    // Converts the stored fractions back to pixels for the new grid size.
                    double onAdornerLeft = RelativeNowPosition.Left * sizeInfo.NewSize.Width;
                    double onAdornerTop = RelativeNowPosition.Top * sizeInfo.NewSize.Height;

                    double valueRight = sizeInfo.NewSize.Width - onAdornerLeft;
                    double valueBottom = sizeInfo.NewSize.Height - onAdornerTop;
                    // The window is cut down to the space between its offset and the grid's right
                    // and bottom edges.
                    double valueWidth = Math.Min(currentSizeAdorner.Width, valueRight);
                    double valueHeight = Math.Min(currentSizeAdorner.Height, valueBottom);
                    
                    // If cutting makes it smaller than the minimum, the size goes back to the
                    // minimum and the offset is moved up or left so the window still ends at the
                    // grid edge.
                    if (MinSize.Height > valueHeight)
                    {
                        valueHeight = MinSize.Height;
                        onAdornerTop = sizeInfo.NewSize.Height - valueHeight;
                    }
                    if (MinSize.Width > valueWidth)
                    {
                        valueWidth = MinSize.Width;
                        onAdornerLeft = sizeInfo.NewSize.Width - valueWidth;
                    }
                    _currentAdorner.Width = valueWidth;
                    _currentAdorner.Height = valueHeight;
                    // Max and min sizes are reset on every resize so they match the new grid.
                    _currentAdorner.MaxHeight = sizeInfo.NewSize.Height;
                    _currentAdorner.MaxWidth = sizeInfo.NewSize.Width;
                    _currentAdorner.MinWidth = MinSize.Width;
                    _currentAdorner.MinHeight = MinSize.Height;
                    // Sizes are already applied at this point, but a NaN offset leaves NowPosition
                    // and the Margin unchanged.
                    if (Double.IsNaN(onAdornerLeft) == true || Double.IsNaN(onAdornerTop) == true)
                        return;
                    NowPosition = new Thickness(onAdornerLeft, onAdornerTop, 0, 0);
                    _currentAdorner.Margin = NowPosition;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs for every dependency property change, including changes made without the
        /// NowPosition wrapper, so PreviosPosition always trails NowPosition by one change unless
        /// code overwrites it afterwards.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == ObjectMapView.NowPositionProperty)
                PreviosPosition = (Thickness)e.OldValue;
        }

        /// <summary>
        /// Marks the hovered camera's view model so its look can change; the leave handler clears
        /// the same flag.
        /// </summary>
        private void Camera_MouseEnter(object sender, MouseEventArgs e)
        {
            FrameworkElement handeledCamera = sender as FrameworkElement;
            if (handeledCamera != null)
            {
                SelectCamera(handeledCamera, true);
            }
        }

        private void Camera_MouseLeave(object sender, MouseEventArgs e)
        {
            FrameworkElement handeledCamera = sender as FrameworkElement;
            if (handeledCamera != null)
            {
                SelectCamera(handeledCamera, false);
            }
        }

        /// <summary>
        /// The position is set, and the shown camera hidden, before any check, so a click whose
        /// button or view model does not match still hides the current camera without showing
        /// another.
        /// </summary>
        private void Show_Camera(object sender, MouseButtonEventArgs e)
        {
            SetPositionOnAdorner(e);
            var rootObjectMapViewModel = RootObjectMapView.DataContext as ViewModels.ObjectMapViewModel;
            if (rootObjectMapViewModel == null)
                return;
            var clickButton = sender as Button;
            if (clickButton == null)
                return;
            ViewModels.ObjectMapCameraViewModel cameraViewModel = clickButton.DataContext as ViewModels.ObjectMapCameraViewModel;
            if (cameraViewModel != null)
            {
                rootObjectMapViewModel.ShowCamera(cameraViewModel.Camera);
            }
        }

        /// <summary>
        /// Does nothing when the element's DataContext is not a camera view model.
        /// </summary>
        private static void SelectCamera(FrameworkElement cameraView, bool isMouseOver)
        {
            ViewModels.ObjectMapCameraViewModel cameraViewModel = cameraView.DataContext as ViewModels.ObjectMapCameraViewModel;
            if (cameraViewModel != null)
            {
                cameraViewModel.IsMouseOver = isMouseOver;
            }
        }

        /// <summary>
        /// Unsubscribes the size handler that FrameworkElement_OnLoaded added, so a closed window
        /// no longer rewrites AdornerSize, and clears _currentAdorner so grid resizes stop touching
        /// it.
        /// </summary>
        private void CameraAdornerView_OnClosed(object sender, EventArgs e)
        {
            var adorner = sender as CameraAdornerView;
            if (adorner != null)
            {
                adorner.SizeChanged -= Adorner_SizeChanged;
            }

            DeleteAdorner();
            _currentAdorner = null;
        }

        /// <summary>
        /// Collapsing restores the saved size and offset. Expanding saves the current size, pins
        /// min and max to the grid size and moves the window to the origin.
        /// </summary>
        private void CameraAdornerView_OnExpandChanged(object sender, EventArgs e)
        {
            var adorner = sender as CameraAdornerView;
            if (adorner != null)
            {
                if (adorner.Expand == false)
                {
                    // Called while the margin is still the expanded one, so the max bounds are
                    // measured from that margin and not from PreviosPosition.
                    SetMaxWidthAndHeight(adorner);

                    adorner.Width = _previouslySize.Width;
                    adorner.MinWidth = MinSize.Width;
                    adorner.MinHeight = MinSize.Height;
                    adorner.Height = _previouslySize.Height;
                    adorner.Margin = PreviosPosition;
                    NowPosition = PreviosPosition;
                }
                else
                {

                    // Saved before the window fills the grid, so the next collapse can bring back
                    // this size.
                    _previouslySize = new(AdornerSize.Width, AdornerSize.Height);
                    adorner.MinWidth = adorner.MaxWidth = ParentGrid.ActualWidth;
                    adorner.MinHeight = adorner.MaxHeight = ParentGrid.ActualHeight;
                    // Setting the origin here also makes OnPropertyChanged store the old offset in
                    // PreviosPosition, which is the offset a collapse restores.
                    NowPosition = new Thickness(0, 0, 0, 0);
                    adorner.Margin = new Thickness(0, 0, 0, 0);
                }
                IsExpand = adorner.Expand;
            }
        }

        /// <summary>
        /// The max size is the room from the window's margin to the grid's right and bottom edges,
        /// never below 0: a grid 800 wide with a left margin of 650 allows at most 150.
        /// </summary>
        private void SetMaxWidthAndHeight(CameraAdornerView adorner)
        {
            adorner.MaxHeight = Math.Max(ParentGrid.ActualHeight - adorner.Margin.Top, 0);
            adorner.MaxWidth = Math.Max(ParentGrid.ActualWidth - adorner.Margin.Left, 0);
        }

        //Вызывается при появлении cameraAdornerView.
        //Задает start, end позиции окна с камерой. Выполняет отдельные задачи при полном экране и не полном
        private void FrameworkElement_OnLoaded(object sender, RoutedEventArgs e)
        {
            var adorner = sender as CameraAdornerView;
            if (adorner != null)
            {
                // A zero size means no size has been stored yet, so the default from SizeAdorner
                // is used.
                if(AdornerSize.Width == 0 || AdornerSize.Height == 0)
                {
                    AdornerSize = SizeAdorner;
                }                
                // The new window takes the view's expand state, so reopening keeps full-grid mode.
                adorner.Expand = IsExpand;
                if (adorner.Expand == false)
                {
                    SetMaxWidthAndHeight(adorner);
                    adorner.MinWidth = MinSize.Width;
                    adorner.MinHeight = MinSize.Height;
                    adorner.Width = AdornerSize.Width;
                    adorner.Height = AdornerSize.Height;
                }
                else
                {
                    adorner.Width = AdornerSize.Width;
                    // In expanded mode min and max equal the grid size, so the grid size wins over
                    // the stored width set on the line above.
                    adorner.MinWidth = adorner.MaxWidth = ParentGrid.ActualWidth;
                    adorner.MinHeight = adorner.MaxHeight = ParentGrid.ActualHeight;
                    NowPosition = new Thickness(0, 0, 0, 0);
                }
                adorner.Margin = NowPosition;
                // Each load adds this handler; CameraAdornerView_OnClosed removes it.
                adorner.SizeChanged += Adorner_SizeChanged;
                IsExpand = adorner.Expand;
                _currentAdorner = adorner;
            }
        }

        /// <summary>
        /// Reacts only to width changes of a window that is not expanded. SetAdornerWidth picks the
        /// width, and the height is trimmed so the bottom stays inside the grid. The result is then
        /// saved as the size and position to restore.
        /// </summary>
        private void Adorner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var adorner = sender as CameraAdornerView;
            if (adorner != null)
            {
                if (adorner.Expand == false && e.WidthChanged == true)
                {             
                    Size newSize = e.NewSize;

                    double maxWidth = ParentGrid.ActualWidth;
                    double maxHeight = ParentGrid.ActualHeight;
                    Size previousSize = e.PreviousSize;
                    // The smaller of the old and new widths is the fallback SetAdornerWidth uses
                    // when the window sticks out at the bottom.
                    double prevWidth = Math.Min(newSize.Width, previousSize.Width);
                    double current = SetAdornerWidth(newSize, prevWidth, adorner.Margin.Left, adorner.Margin.Top, maxWidth,
                        maxHeight, adorner.ActualWidth, adorner.ActualHeight);
                    adorner.Width = current;
                    SetMaxWidthAndHeight(adorner);
                    // Taken before AdornerSize is updated below, so it holds the size from before
                    // this change.
                    _previouslySize = new(AdornerSize.Width, AdornerSize.Height);
                    // Example: grid height 600, top 450 and new height 200 give a height of 150.
                    double height = newSize.Height + NowPosition.Top > ParentGrid.ActualHeight ? ParentGrid.ActualHeight - NowPosition.Top : newSize.Height;
                    adorner.Height = height;
                    AdornerSize = new(adorner.Width, adorner.Height);
                    PreviosPosition = NowPosition;
                    adorner.Margin = NowPosition;
                }
            }
        }

        /// <summary>
        /// Rules are checked in order. First, overflow past the right edge is clamped to the edge:
        /// parent 800, offset 600 and width 300 give 200. Second, any width at or below
        /// SizeAdorner's becomes that width. Third, a window sticking out at the bottom keeps
        /// prevWidth. Otherwise the current actual width is kept.
        /// </summary>
        private double SetAdornerWidth(Size newSize, double prevWidth, double offsetX, double offsetY, double parentWidth, double parentHeight, double adornerWidth, double adornerHeight)
        {
            if (newSize.Width + offsetX > parentWidth)
            {
                return parentWidth - offsetX;
            }else if (newSize.Width <= SizeAdorner.Width)
            {
                return SizeAdorner.Width;
            }else if(adornerHeight + offsetY > parentHeight)
            {
                return prevWidth;
            }
            
            return adornerWidth;
        }

        /// <summary>
        /// Closes the camera through the view model and does not touch _currentAdorner; a
        /// DataContext that is set but is not that view model type makes the cast throw.
        /// </summary>
        private void DeleteAdorner()
        {
            if (DataContext != null)
                ((ViewModels.ObjectMapViewModel)DataContext).HideCamera();
        }

        /// <summary>
        /// A preview left-click anywhere in the grid moves the next window's position to the mouse
        /// point.
        /// </summary>
        private void UIElement_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetPositionOnAdorner(e);
        }

        /// <summary>
        /// A folder of the maps tree opened or closed is kept in the widget's open folders. The
        /// event rises through the folders above it, which are left as they are. Without the list
        /// (before the view model starts, or once it closes and every folder shuts) nothing is kept.
        /// </summary>
        private void TreeItem_OnExpanded(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == sender && ((FrameworkElement)sender).DataContext is TreeFolder folder
                && DataContext is ViewModels.ObjectMapViewModel { ExpandedFoldersID: not null } viewModel)
                viewModel.ExpandFolderCommand.Execute(folder);
        }

        /// <summary>
        /// Counterpart of TreeItem_OnExpanded: only the folder's own event is handled, not one
        /// bubbling up from a child.
        /// </summary>
        private void TreeItem_OnCollapsed(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == sender && ((FrameworkElement)sender).DataContext is TreeFolder folder
                && DataContext is ViewModels.ObjectMapViewModel { ExpandedFoldersID: not null } viewModel)
                viewModel.CollapseFolderCommand.Execute(folder);
        }

        #region Adorner change

        /// <summary>
        /// Grows or shrinks from the bottom-right corner, ignoring any change that would make a
        /// side zero or negative. A width at or below SizeAdorner's is rolled back to the previous
        /// Width, but the height is not checked against it here.
        /// </summary>
        private void CameraAdornerView_OnDragDeltaResizeBottomRight(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            var adorner = sender as CameraAdornerView;
            if (adorner != null)
            {
                var save = adorner.Width;
                if (adorner.ActualWidth + e.HorizontalChange > 0)
                {
                    adorner.Width = adorner.ActualWidth + e.HorizontalChange;
                }
                if (adorner.ActualHeight + e.VerticalChange > 0)
                {
                    adorner.Height = adorner.ActualHeight + e.VerticalChange;
                }
                if(adorner.Width <= SizeAdorner.Width)
                {
                    adorner.Width = save;
                }
                // Max bounds are recomputed from the margin so the window cannot be dragged past
                // the grid's right or bottom edge.
                adorner.MaxHeight = ParentGrid.ActualHeight - adorner.Margin.Top;
                adorner.MaxWidth = ParentGrid.ActualWidth - adorner.Margin.Left;
                AdornerSize = new(adorner.Width, adorner.Height);

            }
        }

        /// <summary>
        /// Moves the left edge while the right edge stays put: left 100, width 300 and a change of
        /// -40 give left 60 and width 340. A drag past the grid's left side stops at 0 and widens
        /// by the old left: left 20 and width 300 give left 0 and width 320.
        /// </summary>
        private void CameraAdornerView_OnDragDeltaResizeBottomLeft(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            var adorner = sender as CameraAdornerView;
            if (adorner != null)
            {
                SetMaxWidthAndHeight(adorner);
                double save = NowPosition.Left;
                double saveX = NowPosition.Left;
                double lastWidth = adorner.ActualWidth;
                if (NowPosition.Left + e.HorizontalChange >= 0 && adorner.ActualWidth - e.HorizontalChange >= 0)
                {
                    saveX = NowPosition.Left + e.HorizontalChange;
                    // MaxWidth is raised together with Width because the bound set by
                    // SetMaxWidthAndHeight was measured from the old, larger left margin and would
                    // cap the widened window.
                    adorner.MaxWidth = adorner.ActualWidth - e.HorizontalChange;
                    adorner.Width = adorner.ActualWidth - e.HorizontalChange;
                }
                else if (NowPosition.Left + e.HorizontalChange < 0)
                {
                    saveX = 0;
                    adorner.MaxWidth = lastWidth + NowPosition.Left;
                    adorner.Width = lastWidth + NowPosition.Left;
                }
                
                if (adorner.ActualHeight + e.VerticalChange > 0)
                {
                    adorner.Height = adorner.ActualHeight + e.VerticalChange;
                }
                // Shrinking to SizeAdorner's width or less puts back both the old left offset and
                // the old width.
                if (adorner.Width <= SizeAdorner.Width)
                {
                    saveX = save;
                    adorner.MaxWidth = lastWidth;
                    adorner.Width = lastWidth;
                }
                // Only Left changes; Top and the other fields are carried over from the current
                // position.
                NowPosition = new Thickness(saveX, NowPosition.Top, NowPosition.Right, NowPosition.Bottom);
                adorner.Margin = NowPosition;
                AdornerSize = new(adorner.Width, adorner.Height);
            }
        }

        /// <summary>
        /// Combines the left-edge and top-edge rules: each axis moves its own edge while the
        /// opposite edge stays fixed, stops at 0, and is rolled back separately if it shrinks to
        /// SizeAdorner's side or less.
        /// </summary>
        private void CameraAdornerView_OnDragDeltaResizeTopLeft(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            var adorner = sender as CameraAdornerView;
            if (adorner != null)
            {
                SetMaxWidthAndHeight(adorner);
                double saveLeft = NowPosition.Left;
                double saveTop = NowPosition.Top;
                double x = NowPosition.Left;
                double y = NowPosition.Top;
                double lastHeight = adorner.ActualHeight;
                double lastWidth = adorner.ActualWidth;
                if (NowPosition.Left + e.HorizontalChange >= 0 && adorner.ActualWidth - e.HorizontalChange >= 0)
                {
                    x = NowPosition.Left + e.HorizontalChange;
                    adorner.MaxWidth = adorner.ActualWidth - e.HorizontalChange;
                    adorner.Width = adorner.ActualWidth - e.HorizontalChange;
                }
                else if (NowPosition.Left + e.HorizontalChange < 0)
                {
                    x = 0;
                    adorner.MaxWidth = lastWidth + NowPosition.Left;
                    adorner.Width = lastWidth + NowPosition.Left;
                }
                if (NowPosition.Top + e.VerticalChange >= 0 && adorner.ActualHeight - e.VerticalChange >= 0)
                {
                    y = NowPosition.Top + e.VerticalChange;
                    // Raised together with Height for the same reason as the width: the earlier
                    // bound came from the old, larger top margin.
                    adorner.MaxHeight = adorner.ActualHeight - e.VerticalChange;
                    adorner.Height = adorner.ActualHeight - e.VerticalChange;
                }
                else if (NowPosition.Top + e.VerticalChange < 0)
                {
                    y = 0;
                    adorner.MaxHeight = lastHeight + NowPosition.Top;
                    adorner.Height = lastHeight + NowPosition.Top;
                }
                if (adorner.Width <= SizeAdorner.Width)
                {
                    x = saveLeft;
                    adorner.MaxWidth = lastWidth;
                    adorner.Width = lastWidth;
                }
                if (adorner.Height <= SizeAdorner.Height)
                {
                    y = saveTop;
                    adorner.MaxHeight = lastHeight;
                    adorner.Height = lastHeight;
                }
                NowPosition = new Thickness(x, y, NowPosition.Right, NowPosition.Bottom);
                adorner.Margin = NowPosition;
                AdornerSize = new(adorner.Width, adorner.Height);
            }
        }

        /// <summary>
        /// The right edge follows the drag while the top edge moves like in the top-edge handler;
        /// only a too-small height is rolled back, not the width.
        /// </summary>
        private void CameraAdornerView_OnDragDeltaResizeTopRight(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            var adorner = sender as CameraAdornerView;
            if (adorner != null)
            {
                SetMaxWidthAndHeight(adorner);
                double save = NowPosition.Top;
                double saveY = NowPosition.Top;
                double lastHeight = adorner.ActualHeight;
                if (adorner.ActualWidth + e.HorizontalChange > 0)
                {
                    adorner.Width = adorner.ActualWidth + e.HorizontalChange;
                }
                if (NowPosition.Top + e.VerticalChange >= 0 && adorner.ActualHeight - e.VerticalChange >= 0)
                {
                    saveY = NowPosition.Top + e.VerticalChange;
                    adorner.MaxHeight = adorner.ActualHeight - e.VerticalChange;
                    adorner.Height = adorner.ActualHeight - e.VerticalChange;
                }
                else if (NowPosition.Top + e.VerticalChange < 0)
                {
                    saveY = 0;
                    adorner.MaxHeight = lastHeight + NowPosition.Top;
                    adorner.Height = lastHeight + NowPosition.Top;
                }
                if (adorner.Height <= SizeAdorner.Height)
                {
                    saveY = save;
                    adorner.MaxHeight = lastHeight;
                    adorner.Height = lastHeight;
                }
                NowPosition = new Thickness(NowPosition.Left, saveY, NowPosition.Right, NowPosition.Bottom);
                adorner.Margin = NowPosition;
                AdornerSize = new(adorner.Width, adorner.Height);
            }
        }

        /// <summary>
        /// Moves the window by the drag amount with each axis clamped by GetLeftOrTop; nothing
        /// moves while expanded.
        /// </summary>
        private void CameraAdornerView_OnDragDeltaMove(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (IsExpand == false)
            {
                var adorner = sender as CameraAdornerView;
                if (adorner != null)
                {
                    double dx = e.HorizontalChange;
                    double dy = e.VerticalChange;
                    double parentHeight = ParentGrid.RenderSize.Height;
                    double parentWidth = ParentGrid.RenderSize.Width;
                    double currentHeight = adorner.ActualHeight;
                    double currentWidth = adorner.ActualWidth;
                    double x = GetLeftOrTop(currentWidth, parentWidth, dx, adorner.Margin.Left);
                    double y = GetLeftOrTop(currentHeight, parentHeight, dy, adorner.Margin.Top);
                    // A negative result means the window is larger than the grid on that axis, and
                    // then neither axis moves.
                    if (y >= 0 && x >= 0)
                    {
                        adorner.Margin = new(x, y, adorner.Margin.Right, adorner.Margin.Bottom);
                        // OnPropertyChanged would store the same old value when NowPosition is set
                        // below, so this line and that hook agree.
                        PreviosPosition = NowPosition;
                        NowPosition = new(adorner.Margin.Left, adorner.Margin.Top, adorner.Margin.Right, adorner.Margin.Bottom);
                    }
                }
            }
        }
        /// <summary>
        /// Only the width changes; a result at or below SizeAdorner's width is rolled back, and no
        /// max bound is recomputed here.
        /// </summary>
        private void CameraAdornerView_OnDragDeltaRight(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            var adorner = sender as CameraAdornerView;
            if (adorner != null)
            {
                var save = adorner.Width;
                if (adorner.ActualWidth + e.HorizontalChange > 0)
                {
                    adorner.Width = adorner.ActualWidth + e.HorizontalChange;
                }

                if (adorner.Width <= SizeAdorner.Width)
                {
                    adorner.Width = save;
                }
                AdornerSize = new(adorner.Width, adorner.Height);
            }
        }

        /// <summary>
        /// Same left-edge rules as the bottom-left corner, without the height change.
        /// </summary>
        private void CameraAdornerView_OnDragDeltaLeft(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            var adorner = sender as CameraAdornerView;
            if (adorner != null)
            {
                SetMaxWidthAndHeight(adorner);
                double save = NowPosition.Left;
                double saveX = NowPosition.Left;
                double lastWidth = adorner.ActualWidth;
                if (NowPosition.Left + e.HorizontalChange >= 0 && adorner.ActualWidth - e.HorizontalChange >= 0)
                {
                    saveX = NowPosition.Left + e.HorizontalChange;
                    adorner.MaxWidth = adorner.ActualWidth - e.HorizontalChange;
                    adorner.Width = adorner.ActualWidth - e.HorizontalChange;
                }
                else if (NowPosition.Left + e.HorizontalChange < 0)
                {
                    saveX = 0;
                    adorner.MaxWidth = lastWidth + NowPosition.Left;
                    adorner.Width = lastWidth + NowPosition.Left;
                }
                if (adorner.Width <= SizeAdorner.Width)
                {
                    saveX = save;
                    adorner.MaxWidth = lastWidth;
                    adorner.Width = lastWidth;
                }
                NowPosition = new Thickness(saveX, NowPosition.Top, NowPosition.Right, NowPosition.Bottom);
                adorner.Margin = NowPosition;
                AdornerSize = new(adorner.Width, adorner.Height);
            }
        }

        /// <summary>
        /// The new height also becomes MaxHeight, capped by the room below the top: grid 600, top
        /// 400 and height 250 give a MaxHeight of 200, so the window shows 200. No lower bound is
        /// applied apart from staying above 0.
        /// </summary>
        private void CameraAdornerView_OnDragDeltaBottom(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            var adorner = sender as CameraAdornerView;
            if (adorner != null)
            {
                if (adorner.ActualHeight + e.VerticalChange > 0)
                {
                    adorner.Height = adorner.ActualHeight + e.VerticalChange;
                    adorner.MaxHeight = Math.Min(adorner.Height, ParentGrid.ActualHeight - adorner.Margin.Top);
                }
                AdornerSize = new(adorner.Width, adorner.Height);
            }
        }

        /// <summary>
        /// Moves the top edge while the bottom stays fixed; a drag past the top stops at 0 and a
        /// height at or below SizeAdorner's is rolled back.
        /// </summary>
        private void CameraAdornerView_OnDragDeltaTop(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            var adorner = sender as CameraAdornerView;
            if (adorner != null)
            {
                SetMaxWidthAndHeight(adorner);
                double save = NowPosition.Top;
                double saveY = NowPosition.Top;
                double lastHeight = adorner.ActualHeight;
                if (NowPosition.Top + e.VerticalChange >= 0 && adorner.ActualHeight - e.VerticalChange >= 0)
                {
                    saveY = NowPosition.Top + e.VerticalChange;
                    adorner.MaxHeight = adorner.ActualHeight - e.VerticalChange;
                    adorner.Height = adorner.ActualHeight - e.VerticalChange;
                }
                else if (NowPosition.Top + e.VerticalChange < 0)
                {
                    saveY = 0;
                    adorner.MaxHeight = lastHeight + NowPosition.Top;
                    adorner.Height = lastHeight + NowPosition.Top;
                }

                if (adorner.Height <= SizeAdorner.Height)
                {
                    saveY = save;
                    adorner.MaxHeight = lastHeight;
                    adorner.Height = lastHeight;
                }
                NowPosition = new Thickness(NowPosition.Left, saveY, NowPosition.Right, NowPosition.Bottom);
                adorner.Margin = NowPosition;
                AdornerSize = new(adorner.Width, adorner.Height);

            }
        }

        /// <summary>
        /// Clamps one axis of a move to the grid: parent 800, size 300, current 450 and change 100
        /// reach 850, so the result is 500; current 10 and change -30 give 0. If the size exceeds
        /// the parent, the result is negative.
        /// </summary>
        private double GetLeftOrTop(double width, double parentWidth, double dx, double currentX)
        {
            if (currentX + dx <= 0)
            {
                return 0;
            }
            else if (currentX + width + dx >= parentWidth)
            {
                return parentWidth - width;
            }
            return currentX + dx;
        }

        #endregion
    }
}
