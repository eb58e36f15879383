/*
 * Turns mouse input on a camera overlay into events for whatever hosts it, and keeps only one
 * piece of its own state, the Expand flag. A double-click with the left button or the expand
 * button toggles Expand and then raises ExpandChanged, and the close button raises Closed. Every
 * drag handler forwards the Thumb's DragDeltaEventArgs unchanged through a matching event, with
 * this view as sender. The view itself never moves, resizes or removes itself; a subscriber has to
 * apply those changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TelreRex.ObjectMap.Views
{
    /// <summary>
    /// Interaction logic for CameraAdornerView.xaml
    /// </summary>
    public partial class CameraAdornerView : UserControl
    {
        #region Expand Property

        /// <summary> 
        /// Свойство "Развёрнуть".
        /// </summary> 
        public static readonly DependencyProperty ExpandProperty = DependencyProperty.Register(
            nameof(Expand),
            typeof(bool),
            typeof(CameraAdornerView),
            new PropertyMetadata(false));

        /// <summary>
        /// Свойство развёрнутого окна
        /// </summary>
        public bool Expand
        {
            // The cast to bool holds because the property is registered as bool with a default of
            // false, so a new view starts collapsed.
            get { return (bool)GetValue(ExpandProperty); }
            set { SetValue(ExpandProperty, value); }
        }

        #endregion

        #region IsObjectMapsOpened Property

        /// <summary> 
        /// Свойство "Карта открыта".
        /// </summary> 
        public static readonly DependencyProperty IsObjectMapsOpenedProperty = DependencyProperty.Register(
            nameof(IsObjectMapsOpened),
            typeof(bool),
            typeof(CameraAdornerView),
            new PropertyMetadata(false));

        /// <summary>
        /// Признак открытой карты объектов.
        /// </summary>
        public bool IsObjectMapsOpened
        {
            // No method in this class reads or sets this flag.
            get { return (bool)GetValue(IsObjectMapsOpenedProperty); }
            set { SetValue(IsObjectMapsOpenedProperty, value); }
        }

        #endregion

        /// <summary>
        /// Closed only signals; the view stays in the tree until a subscriber removes it.
        /// </summary>
        public event EventHandler? Closed;
        public event EventHandler? ExpandChanged;

        // Resize Events
        public event EventHandler<DragDeltaEventArgs>? DragDeltaResizeBottomRight;
        /// <summary>
        /// The resize handlers pass the args through as received, so HorizontalChange and
        /// VerticalChange are raw drag offsets and the sender is this view, not the Thumb.
        /// </summary>
        public event EventHandler<DragDeltaEventArgs>? DragDeltaResizeBottomLeft;
        public event EventHandler<DragDeltaEventArgs>? DragDeltaResizeTopLeft;
        public event EventHandler<DragDeltaEventArgs>? DragDeltaResizeTopRight;

        // Move Event
        public event EventHandler<DragDeltaEventArgs>? DragDeltaMove;

        // Resize Events
        public event EventHandler<DragDeltaEventArgs>? DragDeltaResizeRight;
        public event EventHandler<DragDeltaEventArgs>? DragDeltaResizeLeft;
        public event EventHandler<DragDeltaEventArgs>? DragDeltaResizeBottom;
        public event EventHandler<DragDeltaEventArgs>? DragDeltaResizeTop;

        public CameraAdornerView()
        {
            InitializeComponent();
        }

        #region PRIVATE

        /// <summary>
        /// The flag is flipped before the event fires, so handlers read the new value: false
        /// becomes true, then ExpandChanged is raised.
        /// </summary>
        private void ChangeExpand()
        {
            Expand = !Expand;
            ExpandChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region PROTECTED

        /// <summary>
        /// The preview (tunnelling) override sees double-clicks anywhere in the view, child
        /// elements included. The base call comes first, and right or middle double-clicks are
        /// ignored.
        /// </summary>
        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDoubleClick(e);

            if (e.ChangedButton != MouseButton.Left) return;

            ChangeExpand();
        }

        #endregion

        #region EVENT HANDLERS

        #region General Events
        /// <summary>
        /// This fires on mouse-down, not on a completed click, and does not check which button was
        /// pressed, so a right press also closes.
        /// </summary>
        private void CloseBTN_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }

        private void WindowExpandBTN_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Uses the same toggle path as a double-click, so Expand and ExpandChanged stay in
            // step.
            ChangeExpand();
        }
        #endregion

        #region Resize Events

        private void BotRight_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            DragDeltaResizeBottomRight?.Invoke(this, e);
        }

        private void BotLeft_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            DragDeltaResizeBottomLeft?.Invoke(this, e);
        }

        private void TopLeft_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            DragDeltaResizeTopLeft?.Invoke(this, e);
        }

        private void TopRight_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            DragDeltaResizeTopRight?.Invoke(this, e);
        }

        #endregion

        #region Move Event

        /// <summary>
        /// The move thumb raises DragDeltaMove; applying the offset to the view's position is left
        /// to the subscriber.
        /// </summary>
        private void Thumb_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            DragDeltaMove?.Invoke(this, e);
        }

        #endregion

        #region Resize Events

        private void Right_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            DragDeltaResizeRight?.Invoke(this, e);
        }

        private void Left_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            DragDeltaResizeLeft?.Invoke(this, e);
        }

        private void Bottom_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            DragDeltaResizeBottom?.Invoke(this, e);
        }

        /// <summary>
        /// Despite its name, this handler raises DragDeltaResizeTop.
        /// </summary>
        private void Bottom_OnDragTop(object sender, DragDeltaEventArgs e)
        {
            DragDeltaResizeTop?.Invoke(this, e);
        }

        #endregion

        #endregion
    }
}
